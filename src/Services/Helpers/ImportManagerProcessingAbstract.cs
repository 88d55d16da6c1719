using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using MelveVo.Plugin.Feed.ImportManager.Helpers;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Nop.Core.Http;
using Nop.Core.Infrastructure;
using Nop.Services.Logging;

namespace MelveVo.Plugin.Feed.ImportManager.Services.Helpers
{
    /// <summary>
    /// Represents the import engine shared by the CSV/TXT, XLSX and XML processors: it gets the files of a template,
    /// reads their rows (through the processor) and passes every row to the import service of the template's entity type
    /// </summary>
    public abstract partial class ImportManagerProcessingAbstract
    {
        #region Constants

        /// <summary>
        /// Number of days backup files are kept
        /// </summary>
        private const int BackupFilesKeepDays = 30;

        /// <summary>
        /// Number of row keys listed in the report of a trial run
        /// </summary>
        private const int TrialRunKeysCount = 10;

        /// <summary>
        /// Column destination of the row key
        /// </summary>
        private const string KeyDestination = "Key";

        #endregion

        #region Fields

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IImportManagerService _importManagerService;
        private readonly ILogger _logger;
        private readonly INopFileProvider _fileProvider;
        private readonly ZENDATRALogger _zendatraLogger;
        /// <summary>
        /// Read once in the constructor, so a settings change applies only to new instances.
        /// </summary>
        protected bool showDebugInfo;

        /// <summary>
        /// Warnings of the current run (reported, but they don't make the run fail)
        /// </summary>
        private List<string> _warnings = new();

        /// <summary>
        /// Number of rows skipped in the current run because their key is empty
        /// </summary>
        private int _emptyKeyRows;

        #endregion

        #region Ctor

        /// <summary>
        /// Runs once per process. GetEncoding(1251) in ConvertEncoding needs the code-pages
        /// provider registered first.
        /// </summary>
        static ImportManagerProcessingAbstract()
        {
            //code pages such as Windows-1251
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Dependencies come from the engine container, so derived processors need no constructor
        /// parameters.
        /// </summary>
        protected ImportManagerProcessingAbstract()
        {
            _httpClientFactory = EngineContext.Current.Resolve<IHttpClientFactory>();
            _importManagerService = EngineContext.Current.Resolve<IImportManagerService>();
            _logger = EngineContext.Current.Resolve<ILogger>();
            _fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            showDebugInfo = EngineContext.Current.Resolve<ImportManagerSettings>().showDebugInfo;
            _zendatraLogger = new ZENDATRALogger(showDebugInfo);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Get the file extension of the template's file type, e.g. ".csv"
        /// </summary>
        private static string GetExtension(ImportTemplate importTemplate) => $".{importTemplate.ImportFileType.ToString().ToLowerInvariant()}";

        /// <summary>
        /// Get the names of the files to import from the template's file source
        /// </summary>
        private async Task<IList<string>> GetFilesAsync(ImportTemplate importTemplate, List<string> errors)
        {
            switch (importTemplate.FileSource)
            {
                case FileSource.Folder:
                    return await FolderHelper.GetFilesAsync(importTemplate, errors);
                // Zip files are kept as well, since GetFilesToRead opens them later.
                case FileSource.FTP:
                    //the SFTP list is not filtered by the file type
                    return (await FTPHelper.GetFilesAsync(importTemplate, errors))
                        .Where(file => file.EndsWith(GetExtension(importTemplate), StringComparison.InvariantCultureIgnoreCase) ||
                            file.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase)).ToList();
                // Both upload sources share the helper, which returns the uploaded file or its
                // matching extracted entries.
                case FileSource.UploadFile:
                case FileSource.UploadZipFile:
                    return await UploadZipFileHelper.GetFilesAsync(importTemplate, errors);
                // The trimmed URL itself serves as the file name and is downloaded in
                // GetOneFileAsync.
                case FileSource.URL:
                    if (!string.IsNullOrWhiteSpace(importTemplate.FileUrl))
                        return new List<string> { importTemplate.FileUrl.Trim() };
                    errors.Add("Error. Can't download the file. Empty parameter 'FileUrl'.");
                    break;
                default:
                    errors.Add($"Error. Unknown file source '{importTemplate.FileSource}'.");
                    break;
            }

            // An empty result makes the caller add "No file to import was found."
            return new List<string>();
        }

        /// <summary>
        /// Get the content of one file from the template's file source
        /// </summary>
        private async Task<byte[]> GetOneFileAsync(ImportTemplate importTemplate, string file, List<string> errors)
        {
            // The default also covers both upload sources, which read the path from disk.
            switch (importTemplate.FileSource)
            {
                case FileSource.Folder:
                    return await FolderHelper.GetOneFileAsync(importTemplate, file, errors);
                case FileSource.FTP:
                    return await FTPHelper.GetOneFileAsync(importTemplate, file, errors);
                case FileSource.URL:
                    try
                    {
                        // GetByteArrayAsync throws on a non-success status, so that case also ends
                        // in a null result with an error.
                        return await _httpClientFactory.CreateClient(NopHttpDefaults.DefaultHttpClient).GetByteArrayAsync(file);
                    }
                    catch (Exception exc)
                    {
                        errors.Add($" - <span style=\"color: red;\">Error</span> Can't download the file '{file}'. Error: {exc.Message}.");
                        await _logger.ErrorAsync($"Error. Can't download the file '{file}' for importTemplate id={importTemplate.Id}.", exc);
                        return null;
                    }
                default:
                    return await UploadZipFileHelper.GetOneFileAsync(importTemplate, file, errors);
            }
        }

        /// <summary>
        /// Get the file name of a path or URL
        /// </summary>
        private static string GetFileName(string file)
        {
            // Query and fragment are cut first, and backslashes are unified.
            // "/feeds/b.csv?x=1#top" gives "b.csv", "C:\in\c.xml" gives "c.xml" and "/dir/" gives
            // "dir". Invalid name characters become '_', and an empty name becomes "file".
            var path = file.Split('?', '#')[0].Replace('\\', '/').TrimEnd('/');
            var name = string.Concat(path[(path.LastIndexOf('/') + 1)..].Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));

            return string.IsNullOrEmpty(name) ? "file" : name;
        }

        /// <summary>
        /// Split a file into the files to read: the entries with the template's extension for a zip file, else the file itself
        /// </summary>
        private static IList<(string name, byte[] data)> GetFilesToRead(ImportTemplate importTemplate, string file, byte[] data)
        {
            //an XLSX is a zip file itself, so only the name tells
            var isZip = GetFileName(file).EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase) ||
                importTemplate.ImportFileType != ImportFileType.XLSX && data.Length > 3 && data[0] == 'P' && data[1] == 'K' && data[2] == 3 && data[3] == 4;
            // Zip detection uses a ".zip" name or the "PK\3\4" local header signature. A non-zip
            // is read whole under its own name.
            if (!isZip)
                return new List<(string, byte[])> { (file, data) };

            // Only entries ending with the template's extension are read, including those in
            // subfolders. A zip without any gives no files and no error.
            var extension = GetExtension(importTemplate);
            using var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);

            // ToList copies every entry before the archive is disposed at the end of the method.
            // Entries are named like "feed.zip/sub/a.csv".
            return archive.Entries
                .Where(entry => entry.FullName.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                .Select(entry =>
                {
                    using var stream = entry.Open();
                    using var content = new MemoryStream();
                    stream.CopyTo(content);
                    return ($"{file}/{entry.FullName}", content.ToArray());
                }).ToList();
        }

        /// <summary>
        /// Decode a CSV/TXT file with the template's encoding and return it as UTF-8
        /// </summary>
        private static byte[] ConvertEncoding(ImportTemplate importTemplate, byte[] data)
        {
            // Only the text types are decoded; XLSX and XML pass through unchanged.
            if (importTemplate.ImportFileType != ImportFileType.CSV && importTemplate.ImportFileType != ImportFileType.TXT)
                return data;

            var encoding = importTemplate.Encoding switch
            {
                EncodingAdjustment.Windows1251 => Encoding.GetEncoding(1251),
                EncodingAdjustment.ASCII => Encoding.ASCII,
                EncodingAdjustment.Unicode => Encoding.Unicode,
                _ => null
            };
            // Any other setting passes the bytes unchanged, so they are not necessarily UTF-8.
            if (encoding == null)
                return data;

            //a byte order mark overrides the setting
            using var reader = new StreamReader(new MemoryStream(data), encoding, true);

            // The whole file is decoded in memory, and GetBytes writes no byte order mark.
            return Encoding.UTF8.GetBytes(reader.ReadToEnd());
        }

        /// <summary>
        /// Save a copy of a file in the backup folder as backup_{template id}_{time}_{file name}
        /// </summary>
        private async Task BackupFileAsync(ImportTemplate importTemplate, string file, byte[] data, List<string> errors)
        {
            try
            {
                // A missing folder becomes an error of the run. The file is still imported.
                if (string.IsNullOrWhiteSpace(importTemplate.BackupFolder))
                    throw new ArgumentException("Empty parameter 'BackupFolder'.");

                // A relative path is mapped from the application root, e.g. "~/App_Data/backup". A
                // rooted path is used as is.
                var folder = Path.IsPathRooted(importTemplate.BackupFolder) ? importTemplate.BackupFolder : _fileProvider.MapPath(importTemplate.BackupFolder);
                if (!_fileProvider.DirectoryExists(folder))
                    _fileProvider.CreateDirectory(folder);

                // The name has one-second resolution, so the same file backed up twice within a
                // second overwrites the first copy.
                var backupFile = _fileProvider.Combine(folder, $"backup_{importTemplate.Id}_{DateTime.UtcNow:yyyyMMddHHmmss}_{GetFileName(file)}");
                await File.WriteAllBytesAsync(backupFile, data);
            }
            catch (Exception exc)
            {
                // A failed backup is reported but does not stop the import of the file.
                errors.Add($"Error. Can't back up the file '{file}'. Error: {exc.Message}");
                await _logger.ErrorAsync($"Error. Can't back up the file '{file}' for importTemplate id={importTemplate.Id}.", exc);
            }
        }

        /// <summary>
        /// Get the import function of the template's entity type (clears the service's variables)
        /// </summary>
        private static Func<RowItem, Task<(bool imported, string error)>> PrepareRowImport(ImportTemplate importTemplate, List<string> errors)
        {
            // Product templates are matched first. All other entity types go through the switch.
            if (importTemplate.IsProductTemplate())
            {
                var productService = EngineContext.Current.Resolve<IImportProductService>();
                // ClearVariables resets the per-run state before the first row. The returned
                // function keeps this one instance for the whole run.
                productService.ClearVariables();
                return async row => await productService.ImportEntityAsync(importTemplate, row);
            }

            switch (importTemplate.EntityType)
            {
                case EntityType.Manufacturer:
                case EntityType.LocalizedManufacturer:
                case EntityType.StoreMappingManufacturer:
                case EntityType.AclMappingManufacturer:
                    var manufacturerService = EngineContext.Current.Resolve<IImportManufacturerService>();
                    manufacturerService.ClearVariables();
                    return async row => await manufacturerService.ImportEntityAsync(importTemplate, row);

                case EntityType.ProductAttribute:
                case EntityType.LocalizedProductAttribute:
                    var productAttributeService = EngineContext.Current.Resolve<IImportProductAttributeService>();
                    productAttributeService.ClearVariables();
                    return async row => await productAttributeService.ImportEntityAsync(importTemplate, row);

                case EntityType.SpecificationAttribute:
                case EntityType.SpecificationAttributeOption:
                case EntityType.LocalizedSpecificationAttribute:
                case EntityType.LocalizedSpecificationAttributeOption:
                    var specificationService = EngineContext.Current.Resolve<IImportSpecificationService>();
                    specificationService.ClearVariables();
                    return async row => await specificationService.ImportEntityAsync(importTemplate, row);

                case EntityType.Category:
                case EntityType.LocalizedCategory:
                case EntityType.StoreMappingCategory:
                case EntityType.AclMappingCategory:
                    var categoryService = EngineContext.Current.Resolve<IImportCategoryService>();
                    categoryService.ClearVariables();
                    return async row => await categoryService.ImportEntityAsync(importTemplate, row);

                default:
                    // A null function makes the caller count every row as skipped.
                    errors.Add($"Error. The entity type '{importTemplate.EntityType}' is not supported.");
                    return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Write a debug message (only when the debug info is on)
        /// </summary>
        /// <param name="message">Message</param>
        protected virtual async Task LogMessageAsync(string message)
        {
            if (showDebugInfo)
                await _zendatraLogger.LogMessageAsync(message);
        }

        /// <summary>
        /// Read the rows of one file
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="byteArray">File content (CSV/TXT: UTF-8)</param>
        /// <param name="file">File name</param>
        /// <param name="errors">Errors</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the rows</returns>
        protected abstract Task<IList<RowItem>> CreatReadRowItemsAsync(ImportTemplate importTemplate, byte[] byteArray, string file, List<string> errors);

        /// <summary>
        /// Prepare new column mappings of the template's mapped columns (the source index is the column's position in the template)
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="errors">Errors</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the mappings, empty when there is no Key mapping</returns>
        protected virtual async Task<IList<ColumnMapping>> PrepareColumnMappingsAsync(ImportTemplate importTemplate, List<string> errors)
        {
            // ColumnSourceId is the position in the full column list, taken before filtering.
            // Columns [A→Key, B→None, C→Price] keep ids 0 and 2.
            var columns = await _importManagerService.GetImportColumnsByImportTemplateIdAsync(importTemplate.Id);
            var mappings = columns
                .Select((column, index) => new ColumnMapping
                {
                    ColumnSourceName = column.ColumnSource ?? string.Empty,
                    ColumnDestinationId = column.ColumnDestinationId,
                    ColumnSourceId = index,
                    HasMapping = false
                })
                .Where(mapping => !string.IsNullOrWhiteSpace(mapping.ColumnDestinationId) &&
                    !mapping.ColumnDestinationId.Equals(nameof(DefaultColumnDestination.None), StringComparison.InvariantCultureIgnoreCase))
                .ToList<ColumnMapping>();

            // Without a Key mapping no row could get a key, so an empty list is returned with the
            // error.
            if (!mappings.Any())
                errors.Add("Error. The import template has no column mapping.");
            else if (!mappings.Any(mapping => mapping.ColumnDestinationId == KeyDestination))
                errors.Add("Error. The import template has no 'Key' column mapping.");
            else
                return mappings;

            return new List<ColumnMapping>();
        }

        /// <summary>
        /// Locate the mapped columns in the first row of a file (a header when SkipFirstLine is set: match by name; else by position)
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="firstRow">Cells of the first row</param>
        /// <param name="colMappings">Column mappings</param>
        /// <param name="file">File name</param>
        /// <param name="errors">Errors</param>
        /// <returns>A task that represents the asynchronous operation; the task result is false when the key column is missing</returns>
        protected virtual Task<bool> ValidateFirstRowFromListAsync(ImportTemplate importTemplate, IList<string> firstRow, IList<ColumnMapping> colMappings, string file, List<string> errors)
        {
            var cells = firstRow.Select(cell => cell?.Trim() ?? string.Empty).ToList();
            var valid = true;
            // Mappings are changed in place, so each file's first row resets ColumnSourceId and
            // HasMapping left by the previous file.
            foreach (var mapping in colMappings)
            {
                if (importTemplate.SkipFirstLine)
                {
                    var name = mapping.ColumnSourceName.Trim();
                    bool isName(string cell) => cell.Equals(name, StringComparison.InvariantCultureIgnoreCase);

                    //the template position wins when it holds the name (repeated header names), else the first cell with the name
                    if (mapping.ColumnSourceId >= cells.Count || !isName(cells[mapping.ColumnSourceId]))
                        mapping.ColumnSourceId = cells.FindIndex(isName);
                }

                // FindIndex gives -1 when no cell has the name. Out-of-range positions also leave
                // the column unmapped.
                mapping.HasMapping = mapping.ColumnSourceId >= 0 && mapping.ColumnSourceId < cells.Count;
                if (mapping.HasMapping)
                    continue;

                // Only a missing key column fails the file. Other missing columns are warnings.
                if (mapping.ColumnDestinationId == KeyDestination)
                {
                    errors.Add($"Error. File '{file}': key column '{mapping.ColumnSourceName}' not found.");
                    valid = false;
                }
                else
                    _warnings.Add($"Warning. File '{file}': column '{mapping.ColumnSourceName}' ({mapping.ColumnDestinationId}) not found.");
            }

            return Task.FromResult(valid);
        }

        /// <summary>
        /// Read one row of cells
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="rowNumber">Row number in the file</param>
        /// <param name="row">Cells</param>
        /// <param name="colMappings">Validated column mappings</param>
        /// <param name="file">File name</param>
        /// <param name="errors">Errors</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the row, null when its key is empty</returns>
        protected virtual Task<RowItem> ReadOneRowItemAsync(ImportTemplate importTemplate, int rowNumber, IList<string> row, IList<ColumnMapping> colMappings, string file, List<string> errors)
        {
            // A short row reads missing cells as empty, and null cells as empty too.
            string cell(ColumnMapping mapping) => mapping.ColumnSourceId < row.Count ? row[mapping.ColumnSourceId] ?? string.Empty : string.Empty;

            // Only the first located Key mapping gives the key.
            var key = colMappings.FirstOrDefault(mapping => mapping.ColumnDestinationId == KeyDestination && mapping.HasMapping);
            var keyValue = key == null ? string.Empty : cell(key).Trim();
            if (string.IsNullOrEmpty(keyValue))
            {
                //a blank line is no row; a row with data but no key is reported
                if (row.Any(value => !string.IsNullOrWhiteSpace(value)))
                {
                    // Reported under "skipped" in the summary of a real run.
                    _emptyKeyRows++;
                    _warnings.Add($"Warning. File '{file}', row {rowNumber}: empty key, the row is skipped.");
                }

                return Task.FromResult<RowItem>(null);
            }

            var rowItem = new RowItem { Key = keyValue };
            // Only the key is trimmed. Values keep their cells as read.
            foreach (var mapping in colMappings.Where(mapping => mapping.HasMapping))
                rowItem.NewValues.Add(new RowItem.NewValue { DestinationId = mapping.ColumnDestinationId, Value = cell(mapping) });

            return Task.FromResult(rowItem);
        }

        /// <summary>
        /// Execute the import: get the files, read their rows, import them (a trial run only reads) and save the report
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="fake">Trial run: read and report, import nothing</param>
        protected virtual async Task ExecuteImportBaseAsync(ImportTemplate importTemplate, bool fake)
        {
            // A null template saves no report.
            if (importTemplate == null)
                return;

            var started = DateTime.UtcNow;
            var report = new List<string>
            {
                started.ToString("dd.MM.yyyy H:mm:ss"),
                $"Import. importTemplate.Id={importTemplate.Id}, Name={importTemplate.Name}, fake={fake}"
            };
            var errors = new List<string>();
            var fileLines = new List<string>();
            var keys = new List<string>();
            // Per-run state is reset, so a reused instance starts from zero.
            _warnings = new List<string>();
            _emptyKeyRows = 0;
            int files = 0, rows = 0, imported = 0, skipped = 0;

            try
            {
                var fileNames = await GetFilesAsync(importTemplate, errors);
                if (!fileNames.Any())
                    errors.Add("Error. No file to import was found.");

                // Trial runs and runs without files resolve no import service. PrepareRowImport
                // also returns null for an unsupported entity type.
                var importRow = fake || !fileNames.Any() ? null : PrepareRowImport(importTemplate, errors);
                var backedUp = false;

                foreach (var fileName in fileNames)
                {
                    var data = await GetOneFileAsync(importTemplate, fileName, errors);
                    if (data == null)
                        continue;

                    // The backup holds the fetched bytes before zip splitting and encoding
                    // conversion.
                    if (importTemplate.EnableBackUp && !fake)
                    {
                        await BackupFileAsync(importTemplate, fileName, data, errors);
                        // Set even when the backup failed, so old backups are still cleaned up.
                        backedUp = true;
                    }

                    foreach (var (name, content) in GetFilesToRead(importTemplate, fileName, data))
                    {
                        files++;
                        // Conversion runs per entry, so zipped CSV/TXT files are decoded the same
                        // way as plain ones.
                        var rowItems = await CreatReadRowItemsAsync(importTemplate, ConvertEncoding(importTemplate, content), name, errors);
                        rows += rowItems.Count;
                        fileLines.Add($"File '{name}': rows={rowItems.Count}");

                        if (fake)
                        {
                            // Take shrinks as keys fill. Rows of 4 then 20 add 4 then 6 keys, and
                            // later files add none.
                            keys.AddRange(rowItems.Take(TrialRunKeysCount - keys.Count).Select(row => row.Key));
                            continue;
                        }

                        if (importRow == null)
                        {
                            // Without an import function, every row read counts as skipped.
                            skipped += rowItems.Count;
                            continue;
                        }

                        foreach (var row in rowItems)
                        {
                            try
                            {
                                // The error text is appended right after the key with no
                                // separator.
                                var (rowImported, error) = await importRow(row);
                                // A row can be imported and still carry an error.
                                if (rowImported)
                                    imported++;
                                else
                                    skipped++;
                                if (!string.IsNullOrWhiteSpace(error))
                                    errors.Add($"Row key={row.Key}{error}");
                            }
                            catch (Exception exc)
                            {
                                // One failing row does not stop the file or the run.
                                skipped++;
                                errors.Add($"Row key={row.Key} - <span style=\"color: red;\">Error</span> {exc.Message}");
                                await _logger.ErrorAsync($"Error. Can't import the row key={row.Key} for importTemplate id={importTemplate.Id}.", exc);
                            }
                        }
                    }
                }

                // Old backups are pruned with BackupFilesKeepDays (30), only after a run that
                // attempted a backup.
                if (backedUp)
                    await importTemplate.DeleteBackupFilesAsync(BackupFilesKeepDays);
            }
            catch (Exception exc)
            {
                // A failure outside the row loop ends the file processing, but the report is still
                // saved below.
                errors.Add($"Error. {exc.Message}");
                await _logger.ErrorAsync($"Error. Import of importTemplate id={importTemplate.Id} failed.", exc);
            }
            finally
            {
                // The upload is removed after a real run even when it failed. A trial run keeps it
                // for the real run.
                if (!fake && (importTemplate.FileSource == FileSource.UploadFile || importTemplate.FileSource == FileSource.UploadZipFile))
                    UploadZipFileHelper.DeleteFile(importTemplate);
            }

            //summary first, errors last (the saved report is cut at 1000 chars)
            report.Add(fake
                ? $"Trial run. Files: {files}, rows read: {rows}, rows with empty key: {_emptyKeyRows}, warnings: {_warnings.Count}, errors: {errors.Count}"
                : $"Files: {files}, rows read: {rows}, imported: {imported}, skipped: {skipped + _emptyKeyRows}, warnings: {_warnings.Count}, errors: {errors.Count}");
            // "hh" shows the hours part only, so a run of more than a day drops the days.
            report.Add($"Elapsed: {DateTime.UtcNow - started:hh\\:mm\\:ss}");
            if (keys.Any())
                report.Add($"Keys (first {TrialRunKeysCount}): {string.Join(", ", keys)}");
            report.AddRange(fileLines);
            report.AddRange(_warnings);
            report.AddRange(errors);

            // Any error marks the whole report as Error, even when rows were imported. Warnings do
            // not.
            await importTemplate.SaveReportAsync(report, errors.Any() ? ReportLevel.Error : ReportLevel.Success);
            // Written only when the debug info is on.
            await LogMessageAsync(string.Join(Environment.NewLine, report));
        }

        #endregion
    }
}
