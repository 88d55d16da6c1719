// Stand-in for nopCommerce 4.60 (Nop.Core): file provider on System.IO, rooted at the web root.
namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// IO functions using the on-disk file system
    /// </summary>
    public partial class NopFileProvider : INopFileProvider
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of a NopFileProvider
        /// </summary>
        /// <param name="webRootPath">Physical path of the web root</param>
        public NopFileProvider(string webRootPath)
        {
            WebRootPath = Path.GetFullPath(webRootPath);
        }

        #endregion

        #region Methods

        /// <summary>Combines an array of strings into a path</summary>
        public virtual string Combine(params string[] paths)
        {
            var path = Path.Combine(paths.SelectMany(p => p.Split('\\', '/')).ToArray());

            //keep the root of an absolute path ("/x" splits into an empty first part)
            if (paths.FirstOrDefault()?.StartsWith('/') == true && !Path.IsPathRooted(path))
                path = "/" + path;

            return path;
        }

        /// <summary>Creates all directories and subdirectories in the specified path unless they already exist</summary>
        public virtual void CreateDirectory(string path)
        {
            if (!DirectoryExists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>Deletes a directory, its subdirectories and files</summary>
        public virtual void DeleteDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            if (DirectoryExists(path))
                Directory.Delete(path, true);
        }

        /// <summary>Deletes the specified file</summary>
        public virtual void DeleteFile(string filePath)
        {
            if (FileExists(filePath))
                File.Delete(filePath);
        }

        /// <summary>Determines whether the given path refers to an existing directory on disk</summary>
        public virtual bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>Returns an enumerable collection of file names that match a search pattern in a specified path</summary>
        public virtual IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern, bool topDirectoryOnly = true)
        {
            return Directory.EnumerateFiles(directoryPath, searchPattern,
                topDirectoryOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
        }

        /// <summary>Determines whether the specified file exists</summary>
        public virtual bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>Gets the absolute path of the combined paths under the web root</summary>
        public virtual string GetAbsolutePath(params string[] paths)
        {
            //don't add the web root twice
            var allPaths = paths.FirstOrDefault()?.StartsWith(WebRootPath, StringComparison.InvariantCulture) == true
                ? paths
                : new[] { WebRootPath }.Concat(paths).ToArray();

            return Combine(allPaths);
        }

        /// <summary>Returns the creation date and time of the specified file or directory</summary>
        public virtual DateTime GetCreationTime(string path)
        {
            return File.GetCreationTime(path);
        }

        /// <summary>Returns the extension (with the leading period) of the specified path</summary>
        public virtual string GetFileExtension(string filePath)
        {
            return Path.GetExtension(filePath);
        }

        /// <summary>Returns the file name and extension of the specified path</summary>
        public virtual string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>Returns the file name of the specified path without the extension</summary>
        public virtual string GetFileNameWithoutExtension(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>Returns the names of files (including their paths) that match a search pattern in the directory</summary>
        public virtual string[] GetFiles(string directoryPath, string searchPattern = "", bool topDirectoryOnly = true)
        {
            if (string.IsNullOrEmpty(searchPattern))
                searchPattern = "*.*";

            return Directory.GetFiles(directoryPath, searchPattern,
                topDirectoryOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
        }

        /// <summary>Maps a virtual path ("~/x", "/x" or "x") to a physical disk path under the web root</summary>
        public virtual string MapPath(string path)
        {
            path = path.Replace("~/", string.Empty).TrimStart('/', '\\');

            return Combine(WebRootPath, path);
        }

        /// <summary>Reads the contents of the file into a byte array</summary>
        public virtual async Task<byte[]> ReadAllBytesAsync(string filePath)
        {
            return FileExists(filePath) ? await File.ReadAllBytesAsync(filePath) : Array.Empty<byte>();
        }

        #endregion

        #region Properties

        /// <summary>Gets the physical path of the web root</summary>
        public virtual string WebRootPath { get; }

        #endregion
    }
}
