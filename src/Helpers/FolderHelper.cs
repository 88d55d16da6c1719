/*
 * Lists the import files for an import template and reads one file's bytes, for a caller that goes
 * on to process them. Both methods pull the settings, file provider and logger from the engine on
 * each call, and never throw: a problem adds a text to the caller's errors list and is logged.
 * GetFilesAsync returns full paths, empty when nothing matches, and GetOneFileAsync returns null
 * on any problem.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using Nop.Core.Infrastructure;
using Nop.Services.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Helpers;

public static class FolderHelper
{
    /// <summary>
    /// Returns list of files based on import data type
    /// </summary>
    /// <param name="importTemplate">Import template</param>
    /// <param name="errors">Errors</param>
    /// <returns>List of the Files</returns>
    public static async Task<IList<string>> GetFilesAsync(ImportTemplate importTemplate, List<string> errors)
    {
        var list = new List<string>();

        // With no folder configured, the error is recorded and an empty list is returned before
        // any service is resolved.
        if (string.IsNullOrWhiteSpace(importTemplate.FileFolder))
        {
            errors.Add("Error. Can't read list of the files from the folder. Empty parameter 'FileFolder'.");
            return list;
        }

        //try to get settings
        var settings = EngineContext.Current.Resolve<ImportManagerSettings>();
        var showDebugInfo = settings.showDebugInfo;

        var zendatraLogger = new ZENDATRALogger(showDebugInfo);
        var fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();

        try
        {
            var fileFolder = importTemplate.FileFolder;

            // A relative folder is resolved against the application root by the file provider, and
            // a rooted one is used as it stands.
            if (!Path.IsPathRooted(fileFolder))
                fileFolder = fileProvider.MapPath(fileFolder);

            if (showDebugInfo)
                await zendatraLogger.LogMessageAsync($"FolderHelper.GetFiles. importTemplate.Id={importTemplate.Id}, feedFolder={fileFolder}, importTemplate.FeedFolder={importTemplate.FileFolder}");

            //pattern
            var folder = fileFolder;
            var pattern = "*.*";
            var separator = folder.LastIndexOfAny(new[] { '\\', '/' });
            if (separator >= 0 && folder.LastIndexOf('.') > separator)
            {
                pattern = folder[(separator + 1)..];
                folder = folder[..separator];
            }

            if (showDebugInfo)
                await zendatraLogger.LogMessageAsync($"FolderHelper.GetFiles. importTemplate.Id={importTemplate.Id}, feedFolder={fileFolder}, pattern={pattern}, folder={folder}");

            // A folder that does not exist yields an empty list with no error recorded.
            if (fileProvider.DirectoryExists(folder))
            {
                var files = fileProvider.EnumerateFiles(folder, pattern, true);
                //filter files
                switch (importTemplate.ImportFileType)
                {
                    case ImportFileType.CSV:
                        files = files.Where(s => s.ToLower().EndsWith(".csv") || s.ToLower().EndsWith(".zip"));
                        break;
                    case ImportFileType.TXT:
                        files = files.Where(s => s.ToLower().EndsWith(".txt") || s.ToLower().EndsWith(".zip"));
                        break;
                    case ImportFileType.XLSX:
                        files = files.Where(s => s.ToLower().EndsWith(".xlsx") || s.ToLower().EndsWith(".zip"));
                        break;
                    case ImportFileType.XML:
                        files = files.Where(s => s.ToLower().EndsWith(".xml") || s.ToLower().EndsWith(".zip"));
                        break;
                }

                // Copying into the list here runs the lazy query inside the try, so errors raised
                // while enumerating are caught below.
                foreach (var file in files)
                    list.Add(file);
            }

        }
        catch (Exception exc)
        {
            // The caught exception's message goes into the caller's errors, and the full exception
            // goes to the application log just after.
            errors.Add($"Error. Can't read list of the files from the folder '{importTemplate.FileFolder}', error='{exc.Message}'");
            if (showDebugInfo)
                await zendatraLogger.LogMessageAsync($"FolderHelper.GetFiles. Id={importTemplate.Id}, Folder={importTemplate.FileFolder}  Error {exc.Message}");

            await EngineContext.Current.Resolve<ILogger>().ErrorAsync($"Error getting list of files for importTemplate id={importTemplate.Id}, folder={importTemplate.FileFolder}", exc);
        }

        return list;
    }

    /// <summary>
    /// Returns one file by name
    /// </summary>
    /// <param name="importTemplate">Import template</param>
    /// <param name="file">File name</param>
    /// <param name="errors">Errors</param>
    /// <returns>File content</returns>
    public static async Task<byte[]> GetOneFileAsync(ImportTemplate importTemplate, string file, List<string> errors)
    {
        // An empty name records an HTML-formatted error and returns null, which callers must check
        // for.
        if (string.IsNullOrWhiteSpace(file))
        {
            errors.Add(" - <span style=\"color: red;\">Error</span> Can't read the file from the folder. Empty parameter 'file'.");
            return null;
        }

        //try to get settings
        var settings = EngineContext.Current.Resolve<ImportManagerSettings>();
        var showDebugInfo = settings.showDebugInfo;

        var zendatraLogger = new ZENDATRALogger(showDebugInfo);
        var fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();

        try
        {
            // The path is handed to the file provider exactly as given; unlike the folder in
            // GetFilesAsync, it is not mapped from a relative path.
            return await fileProvider.ReadAllBytesAsync(file);
        }
        catch (Exception exc)
        {
            // The template is used only to label the log entries.
            errors.Add($" - <span style=\"color: red;\">Error</span> Can't read the file '{file}' from the folder. Error '{exc.Message}'.");
            if (showDebugInfo)
                await zendatraLogger.LogMessageAsync($"FolderHelper.GetOneFile (Error reading file). Id={importTemplate.Id}, file={file}, Error {exc.Message}");

            await EngineContext.Current.Resolve<ILogger>().ErrorAsync($"Error. Can't read the file '{file}' from the folder for importTemplate id={importTemplate.Id}.", exc);
            return null;
        }
    }
}
