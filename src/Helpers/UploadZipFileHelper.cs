/*
 * Finds, unpacks and removes the files uploaded for an import template under the plugin's Import
 * folder, where the upload is stored under the name CreateImportFileName builds. GetFilesAsync
 * returns the paths to import. For a single-file upload that is the upload itself. For a zip
 * upload it is the extracted entries matching the template's file type, unpacked into a subfolder
 * named after the template id. GetOneFileAsync reads one such path into bytes, GetFilePath builds
 * a path inside that subfolder, and DeleteFile removes both the upload and the subfolder. Failures
 * are appended to the caller's errors list instead of being thrown.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using Nop.Core.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Nop.Services.Logging;

namespace MelveVo.Plugin.Feed.ImportManager.Helpers;

public static class UploadZipFileHelper
{
    public static async Task<IList<string>> GetFilesAsync(ImportTemplate importTemplate, List<string> errors)
    {
        var files = new List<string>();
        var importManagerSettings = EngineContext.Current.Resolve<ImportManagerSettings>();
        var showDebugInfo = importManagerSettings.showDebugInfo;
        var logger =  new ZENDATRALogger(showDebugInfo);
        var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
        var importFolder = fileProvider.Combine(fileProvider.MapPath(@"~/Plugins/MelveVo.ImportManager"), "Import");
        var importfile = fileProvider.Combine(importFolder, CreateImportFileName(importTemplate));
        // A missing upload yields an empty list plus an error; a FileSource other than the two
        // upload kinds yields an empty list with no error.
        if (!fileProvider.FileExists(importfile))
        {
            errors.Add("Error. Can't read zip file from the temp folder ~/Plugins/MelveVo.ImportManager/Import'.");
            return files;
        }
        if (importTemplate.FileSource == FileSource.UploadZipFile)
        {

            var unZipFolder = fileProvider.Combine(importFolder, importTemplate.Id.ToString());
            try
            {
                // Clearing the subfolder first leaves it holding only this archive's entries, so
                // files from an earlier upload cannot be found through GetFilePath.
                if (fileProvider.DirectoryExists(unZipFolder))
                {
                    fileProvider.DeleteDirectory(unZipFolder);
                }
                fileProvider.CreateDirectory(unZipFolder);
                var zippedFile = await fileProvider.ReadAllBytesAsync(importfile);
                var unZipRoot = Path.GetFullPath(unZipFolder);
                // The trailing separator keeps the prefix check below exact: without it, a root of
                // ".../Import/5" would also accept ".../Import/57/a.csv".
                if (!unZipRoot.EndsWith(Path.DirectorySeparatorChar))
                {
                    unZipRoot += Path.DirectorySeparatorChar;
                }
                using (var stream = new MemoryStream(zippedFile))
                using (var zipArchive = new ZipArchive(stream))
                {
                    foreach (var entry in zipArchive.Entries)
                    {
                        var filePath = fileProvider.Combine(unZipFolder, entry.FullName);
                        // Entries whose resolved path leaves the subfolder (such as "../a.csv")
                        // are skipped, as are directory entries like "docs/", whose Name is empty.
                        if (!Path.GetFullPath(filePath).StartsWith(unZipRoot, StringComparison.Ordinal) || string.IsNullOrEmpty(entry.Name))
                        {
                            continue;
                        }
                        // Entries can sit in nested folders inside the archive, so their parent
                        // directory is created before extraction.
                        fileProvider.CreateDirectory(Path.GetDirectoryName(filePath));
                        entry.ExtractToFile(filePath, true);
                        // Every entry is extracted, but only those whose extension matches the
                        // template type are returned. The comparison ignores case, so
                        // "Data/Prices.CSV" is listed for a CSV template.
                        switch (importTemplate.ImportFileType)
                        {
                            case ImportFileType.CSV:
                                if (filePath.ToLower().EndsWith(".csv")) files.Add(filePath);
                                break;
                            case ImportFileType.TXT:
                                if (filePath.ToLower().EndsWith(".txt")) files.Add(filePath);
                                break;
                            case ImportFileType.XLSX:
                                if (filePath.ToLower().EndsWith(".xlsx")) files.Add(filePath);
                                break;
                            case ImportFileType.XML:
                                if (filePath.ToLower().EndsWith(".xml")) files.Add(filePath);
                                break;
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                // An exception stops extraction of the remaining entries, but paths already added
                // stay in the returned list.
                errors.Add(string.Format("Error. Can't unzip temp file '{0}', error='{1}'", importfile, exc.Message));
                if (showDebugInfo)
                {
                    await logger.LogMessageAsync(string.Format("UploadZipFileHelper.GetFiles. Id={0}, ZipFile={1}  Error {2}", importTemplate.Id, importfile, exc.Message));
                }
            }

        }
        else if (importTemplate.FileSource == FileSource.UploadFile)
        {
            // A single-file upload is imported directly from its stored location, without a
            // subfolder.
            files.Add(importfile);
        }
        return files;
    }

    public static async Task<byte[]> GetOneFileAsync(ImportTemplate importTemplate, string file, List<string> errors)
    {
        // Returns null both here and on a read failure, so callers must check for null as well as
        // the errors list; these messages carry HTML markup for display.
        if (string.IsNullOrWhiteSpace(file))
        {
            errors.Add(" - <span style=\"color: red;\">Error</span> Can't read the file from the folder. Empty parameter 'file'.");
            return null;
        }
        var importManagerSettings = EngineContext.Current.Resolve<ImportManagerSettings>();
        var showDebugInfo = importManagerSettings.showDebugInfo;
        var logger = new ZENDATRALogger(showDebugInfo);
        var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
        try
        {
            return await fileProvider.ReadAllBytesAsync(file);
        }
        catch (Exception exc)
        {
            errors.Add(string.Format(" - <span style=\"color: red;\">Error</span> Can't read the file '{0}' from the folder. Error '{1}'.", file, exc.Message));
            if (showDebugInfo)
            {
                await logger.LogMessageAsync(string.Format("FolderHelper.GetOneFile (Error reading file). Id={0}, file={1}, Error {2}", importTemplate.Id, file, exc.Message));
            }
            // Read failures also go to the platform log, whether or not debug info is enabled.
            var _logger = EngineContext.Current.Resolve<ILogger>();
            await _logger.ErrorAsync(string.Format("Error. Can't read the file '{0}' from the folder for importTemplate id={1}.", file, importTemplate.Id), exc);
            return null;
        }
    }

    /// <summary>
    /// Builds a path under the template's unzip subfolder without checking that it exists; for
    /// template id 7 and file "a/b.csv" this gives ".../Import/7/a/b.csv".
    /// </summary>
    public static string GetFilePath(ImportTemplate importTemplate, string file)
    {
        var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
        var root = fileProvider.MapPath(@"~/Plugins/MelveVo.ImportManager");
        var importFolder = fileProvider.Combine(root, "Import");
        var filePath = fileProvider.Combine(importFolder, importTemplate.Id.ToString(), file);
        return filePath;
    }

    public static void DeleteFile(ImportTemplate importTemplate)
    {
        var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
        var root = fileProvider.MapPath(@"~/Plugins/MelveVo.ImportManager");
        var importFolder = fileProvider.Combine(root, "Import");
        var importfile = fileProvider.Combine(importFolder, CreateImportFileName(importTemplate));
        // Any exception is swallowed, so a failure deleting the upload also skips removal of the
        // unzip folder, and the caller is not told.
        try
        {
            //remove file
            if (fileProvider.FileExists(importfile))
            {
                fileProvider.DeleteFile(importfile);
            }
            //remove unziped files
            if (importTemplate.FileSource == FileSource.UploadZipFile)
            {
                var unZipFolder = fileProvider.Combine(importFolder, importTemplate.Id.ToString());
                if (fileProvider.DirectoryExists(unZipFolder))
                {
                    fileProvider.DeleteDirectory(unZipFolder);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The name must match between whatever stores the upload and GetFilesAsync or DeleteFile,
    /// since they find it only by this name. For id 12, a zip upload gives "uploadedfile12.zip" and
    /// a single XLSX upload gives "uploadedfile12.xlsx". Any other source or type falls back to
    /// "uploadedfile12.tmp".
    /// </summary>
    public static string CreateImportFileName(ImportTemplate importTemplate)
    {
        var ext = "tmp";
        if (importTemplate.FileSource == FileSource.UploadZipFile)
        {
            ext = "zip";
        }
        else if (importTemplate.FileSource == FileSource.UploadFile)
        {
            switch (importTemplate.ImportFileType)
            {
                case ImportFileType.XML: ext = "xml"; break;
                case ImportFileType.TXT: ext = "txt"; break;
                case ImportFileType.CSV: ext = "csv"; break;
                case ImportFileType.XLSX: ext = "xlsx"; break;
            }
        }
        return $"uploadedfile{importTemplate.Id}.{ext}";
    }
}
