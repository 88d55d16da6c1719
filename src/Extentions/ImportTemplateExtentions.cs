/*
 * Helpers on ImportTemplate for import runs: saving a truncated report entry, pruning old files
 * from the template's backup folder, and deciding whether the template targets product data.
 * Services are resolved from the engine container on each call. Every method tolerates a null
 * template.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Nop.Core.Infrastructure;
using Nop.Services.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    /// <summary>
    /// Product detection returns true for a null template, while the other two methods silently do
    /// nothing for it.
    /// </summary>
    public static class ImportTemplateExtentions
    {
        /// <summary>
        /// Save report
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="reportMessages">Report messages</param>
        /// <param name="reportLevel">Repost level</param>
        /// <returns></returns>
        public static async Task SaveReportAsync(this ImportTemplate importTemplate, IList<string> reportMessages, ReportLevel reportLevel = ReportLevel.Error)
        {
            //report contains data
            if (importTemplate != null && reportMessages != null && reportMessages.Any())
            {
                // Example: ["Row 2 skipped", "Row 5 failed"] becomes "Row 2 skipped<br />Row 5
                // failed". Nothing is saved when the template is null or the list is empty, and
                // the level defaults to Error.
                string fullMessage = string.Join("<br />", reportMessages);
                // The text is cut at exactly 1000 characters, wherever the messages or their <br
                // /> separators fall.
                if (fullMessage.Length > 1000)
                {
                    fullMessage = fullMessage.Substring(0, 1000);
                }
                // save report
                await EngineContext.Current.Resolve<IImportManagerService>().InsertImportReportAsync(new ImportReport()
                {
                    ImportTemplateId = importTemplate.Id,
                    ReportLevel = reportLevel,
                    CreatedOnUtc = DateTime.UtcNow,
                    FullMessage = fullMessage
                });
            }
        }

        /// <summary>
        /// Delete backup files
        /// </summary>
        /// <param name="importTemplate">Import Template</param>
        /// <param name="days">Number old n days</param>
        /// <returns></returns>
        public static async Task DeleteBackupFilesAsync(this ImportTemplate importTemplate, int days)
        {
            // Pruning only happens when backups are enabled and a folder is configured.
            if (importTemplate == null || !importTemplate.EnableBackUp || string.IsNullOrWhiteSpace(importTemplate.BackupFolder))
            {
                return;
            }

            var _fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();

            var path = importTemplate.BackupFolder;
            // Relative folders are resolved through the file provider's MapPath. Rooted paths are
            // used as given.
            if (!System.IO.Path.IsPathRooted(path))
            {
                path = _fileProvider.MapPath(path);
            }
            
            // A configured folder that does not exist is ignored without logging.
            if (!_fileProvider.DirectoryExists(path))
            {
                return;
            }

            // Declared outside the try block so the catch can name the file being handled when the
            // failure occurred.
            var fileName = "";
            try
            {
                // Empty pattern means no name filter. The last argument limits the search to the
                // folder itself, not its subfolders.
                var fileList = _fileProvider.GetFiles(path, "", true);
                //check file for days
                foreach (var file in fileList)
                {
                    fileName = file;
                    // Compares local creation time with local now minus `days`. With days = 7 at
                    // noon, files created before noon seven days earlier are deleted. With days =
                    // 0, every file created before now is deleted.
                    if (_fileProvider.GetCreationTime(file) < DateTime.Now.AddDays(-days))
                    {
                        // The catch sits outside the loop, so one failed delete stops pruning of
                        // the remaining files.
                        _fileProvider.DeleteFile(file);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = string.Format("Error deleting old Backup file.ImportTemplate id={0}, file={1}", importTemplate.Id, fileName);
                // The error is logged rather than rethrown, so the caller continues.
                await EngineContext.Current.Resolve<ILogger>().ErrorAsync(message, ex);
            }
        }

        /// <summary>
        /// Is product template
        /// </summary>
        /// <param name="importTemplate"></param>
        /// <returns></returns>
        public static bool IsProductTemplate(this ImportTemplate importTemplate)
        {
            if (importTemplate == null)
            {
                // A null template counts as a product template.
                return true;
            }

            // Seventeen entity types count as product data. The inner parentheses do not change
            // the result, because ProductAttributeCombination is joined by the same OR.
            if ((importTemplate.EntityType == EntityType.Product ||
                  importTemplate.EntityType == EntityType.LocalizedProduct ||
                  importTemplate.EntityType == EntityType.StoreMappingProduct ||
                  importTemplate.EntityType == EntityType.AclMappingProduct ||
                  importTemplate.EntityType == EntityType.RelatedProduct ||
                  importTemplate.EntityType == EntityType.CrossSellProduct ||
                  importTemplate.EntityType == EntityType.ProductPicture ||

                  importTemplate.EntityType == EntityType.ProductCategory ||
                  importTemplate.EntityType == EntityType.ProductManufacturer ||
                  importTemplate.EntityType == EntityType.ProductSpecification ||
                  importTemplate.EntityType == EntityType.ProductTag ||
                  importTemplate.EntityType == EntityType.TierPrice ||
                  importTemplate.EntityType == EntityType.ProductAttributeValue ||
                  importTemplate.EntityType == EntityType.LocalizedProductAttributeMapping ||
                  importTemplate.EntityType == EntityType.LocalizedProductAttributeValue ||

                  importTemplate.EntityType == EntityType.ProductAttributeMapping ) ||

                  importTemplate.EntityType == EntityType.ProductAttributeCombination
            )
            {
                return true;
            }

            // Any other entity type, such as Category or Manufacturer, is not product data.
            return false;
        }
    }
}
