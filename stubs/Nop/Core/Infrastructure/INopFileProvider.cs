// Stand-in for nopCommerce 4.60 (Nop.Core): file provider interface.
namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// A file provider abstraction
    /// </summary>
    public partial interface INopFileProvider
    {
        /// <summary>Combines an array of strings into a path</summary>
        string Combine(params string[] paths);

        /// <summary>Creates all directories and subdirectories in the specified path unless they already exist</summary>
        void CreateDirectory(string path);

        /// <summary>Deletes a directory, its subdirectories and files</summary>
        void DeleteDirectory(string path);

        /// <summary>Deletes the specified file</summary>
        void DeleteFile(string filePath);

        /// <summary>Determines whether the given path refers to an existing directory on disk</summary>
        bool DirectoryExists(string path);

        /// <summary>Returns an enumerable collection of file names that match a search pattern in a specified path</summary>
        IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern, bool topDirectoryOnly = true);

        /// <summary>Determines whether the specified file exists</summary>
        bool FileExists(string filePath);

        /// <summary>Gets the absolute path of the combined paths under the web root</summary>
        string GetAbsolutePath(params string[] paths);

        /// <summary>Returns the creation date and time of the specified file or directory</summary>
        DateTime GetCreationTime(string path);

        /// <summary>Returns the extension (with the leading period) of the specified path</summary>
        string GetFileExtension(string filePath);

        /// <summary>Returns the file name and extension of the specified path</summary>
        string GetFileName(string path);

        /// <summary>Returns the file name of the specified path without the extension</summary>
        string GetFileNameWithoutExtension(string filePath);

        /// <summary>Returns the names of files (including their paths) that match a search pattern in the directory</summary>
        string[] GetFiles(string directoryPath, string searchPattern = "", bool topDirectoryOnly = true);

        /// <summary>Maps a virtual path ("~/x") to a physical disk path under the web root</summary>
        string MapPath(string path);

        /// <summary>Reads the contents of the file into a byte array</summary>
        Task<byte[]> ReadAllBytesAsync(string filePath);
    }
}
