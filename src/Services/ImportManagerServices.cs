/*
 * Data access for the plugin's import templates, import reports and import columns, with one
 * repository per entity. The read methods build LINQ queries in which a null or non-positive
 * filter means "no filter", and an id of 0 returns null without querying. Every write method
 * throws on a null argument and otherwise passes the entity straight to its repository. Columns
 * and reports point to a template through ImportTemplateId, but no method here removes a
 * template's columns or reports when the template is deleted.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Services
{
    /// <summary>
    /// Implements IImportManagerService; it holds no state beyond the three injected repositories.
    /// </summary>
    public class ImportManagerService : IImportManagerService
    {


        #region Fields

        private readonly IRepository<ImportTemplate> _importTemplateMaprepository;
        private readonly IRepository<ImportReport> _importReportMaprepository;
        private readonly IRepository<ImportColumn> _importColumnMaprepository;

        #endregion


        #region Ctor
        public ImportManagerService(IRepository<ImportTemplate> importTemplateMaprepository,
                                     IRepository<ImportReport> importReportMaprepository,
                                     IRepository<ImportColumn> importColumnMaprepository)
            //ctor construct function autoWired the member variable, and  finish the assign.
        {
            _importTemplateMaprepository = importTemplateMaprepository;
            _importReportMaprepository = importReportMaprepository;
            _importColumnMaprepository = importColumnMaprepository;
        }

        #endregion



        #region ImportTemplate
        /// <summary>
        /// The default page size of int.MaxValue - 1 returns every match in one page. For example,
        /// entityTypeId 3 with importFileTypeId null yields the templates whose EntityTypeId is 3,
        /// across all file types.
        /// </summary>
        public virtual async Task<IPagedList<ImportTemplate>> GetAllImportTemplatesAsync(int? entityTypeId = null, int? importFileTypeId = null,
            int pageIndex = 0, int pageSize = int.MaxValue - 1, bool showHidden = false)
        {
             return await _importTemplateMaprepository.GetAllPagedAsync(query =>
            {
                //According to 实体ID Filter the data...  T/ImportEntityType
                 if (entityTypeId.HasValue && entityTypeId.Value > 0)
                     query = query.Where(importTemplate => importTemplate.EntityTypeId == entityTypeId.Value);

                //According to 文件ID Filter the data...  M/ImportFileType
                 if (importFileTypeId.HasValue && importFileTypeId.Value > 0)
                    query = query.Where(importTemplate => importTemplate.ImportFileTypeId == importFileTypeId.Value);

                // A fixed order by Id keeps page boundaries stable between calls.
                query = query.OrderBy(importTemplate => importTemplate.Id);

                return query;
            }, pageIndex, pageSize);

        }


        public virtual async Task InsertImportTemplateAsync(ImportTemplate importTemplate)
        {
            if (importTemplate == null)
                throw new ArgumentNullException(nameof(importTemplate));

            await _importTemplateMaprepository.InsertAsync(importTemplate);
        }

        public virtual async Task<ImportTemplate> GetImportTemplateByIdAsync(int importTemplateId)
        {
            // Unlike the report and column lookups, which use the repository defaults, this call
            // passes a cache-key function that yields no key and false for including deleted rows.
            return importTemplateId == 0 ? null : await _importTemplateMaprepository.GetByIdAsync(importTemplateId,cache => default, false);
        }

        public virtual async Task UpdateImportTemplateAsync(ImportTemplate importTemplate)
        {
            if (importTemplate == null)
                throw new ArgumentNullException(nameof(importTemplate));

            await _importTemplateMaprepository.UpdateAsync(importTemplate);

        }

        public virtual async Task DeleteImportTemplateAsync(ImportTemplate importTemplate)
        {
            if (importTemplate == null)
                throw new ArgumentNullException(nameof(importTemplate));

            await _importTemplateMaprepository.DeleteAsync(importTemplate);

        }

        #endregion

        #region ImportReport

        /// <summary>
        /// Both date bounds are inclusive, so a report created exactly at fromUtc or toUtc is kept.
        /// A null level and a template id of 0 or less each skip their filter.
        /// </summary>
        public virtual async Task<IPagedList<ImportReport>> GetAllImportReportsAsync(DateTime? fromUtc = null,
            DateTime? toUtc = null, ReportLevel? reportLevel = null, int importTemplatetId = 0, int pageIndex = 0, int pageSize = int.MaxValue - 1)
        {
            return await _importReportMaprepository.GetAllPagedAsync(query =>
            {
                if (fromUtc.HasValue)
                    query = query.Where(importReport => fromUtc.Value <= importReport.CreatedOnUtc);
                if (toUtc.HasValue)
                    query = query.Where(importReport => toUtc.Value >= importReport.CreatedOnUtc);
                if (reportLevel != null)
                {
                    // The enum is cast to an int local so that the query compares the stored
                    // ReportLevelId against a plain integer.
                    int reportLevelId = (int)reportLevel;
                    query = query.Where(importReport => reportLevelId == importReport.ReportLevelId);
                }
                if (importTemplatetId > 0)
                    query = query.Where(importReport => importReport.ImportTemplateId == importTemplatetId);

                // Newest reports come first.
                query = query.OrderByDescending(importReport => importReport.CreatedOnUtc);

                return query;
            }, pageIndex, pageSize);
        }

        public virtual async Task<ImportReport> GetImportReportByIdAsync(int importReportId)
        {
            return importReportId == 0 ? null : await _importReportMaprepository.GetByIdAsync(importReportId);
        }

        /// <summary>
        /// A null or empty array returns an empty list without querying. Ids with no row are simply
        /// absent, and the result order is not tied to the order of the array.
        /// </summary>
        public virtual async Task<IList<ImportReport>> GetImportReportByIdsAsync(int[] importReportIds)
        {
            if (importReportIds == null || importReportIds.Length == 0)
                return new List<ImportReport>();

            return await _importReportMaprepository.Table.Where(importReport => importReportIds.Contains(importReport.Id)).ToListAsync();
        }

        public virtual async Task DeleteImportReportAsync(ImportReport importReport)
        {
            if (importReport == null)
                throw new ArgumentNullException(nameof(importReport));

            await _importReportMaprepository.DeleteAsync(importReport);
        }

        public virtual async Task DeleteImportReportsAsync(IList<ImportReport> importReports)
        {
            // Only a null list throws; an empty list is passed on to the repository.
            if (importReports == null)
                throw new ArgumentNullException(nameof(importReports));

            await _importReportMaprepository.DeleteAsync(importReports);
        }

        public virtual async Task InsertImportReportAsync(ImportReport importReport)
        {
            if (importReport == null)
                throw new ArgumentNullException(nameof(importReport));

            await _importReportMaprepository.InsertAsync(importReport);
        }

        public virtual async Task UpdateImportReportAsync(ImportReport importReport)
        {
            if (importReport == null)
                throw new ArgumentNullException(nameof(importReport));

            await _importReportMaprepository.UpdateAsync(importReport);
        }

        public virtual async Task ClearImportReportsAsync()
        {
            // Empties the whole report table in one call, whatever the template or level, instead
            // of deleting rows one by one.
            await _importReportMaprepository.TruncateAsync(true);
        }

        #endregion

        #region ImportColumn
        /// <summary>
        /// The default of 0 returns the columns of every template. The identity Select gives a
        /// query variable that the optional filter and the ordering can be assigned back to.
        /// </summary>
        public virtual async Task<IList<ImportColumn>> GetImportColumnsByImportTemplateIdAsync(int importTemplatetId = 0)
        {
            var query = _importColumnMaprepository.Table.Select(importColumn => importColumn);

            if (importTemplatetId > 0)
                query = query.Where(importColumn => importColumn.ImportTemplateId == importTemplatetId);

            // The result is ordered by Id, so a template's columns always come back in the same
            // sequence.
            query = query.OrderBy(importColumn => importColumn.Id);

            return await query.ToListAsync();
        }

        public virtual async Task<ImportColumn> GetImportColumnByIdAsync(int importColumnId)
        {
            return importColumnId == 0 ? null : await _importColumnMaprepository.GetByIdAsync(importColumnId);
        }


        public virtual async Task DeleteImportColumnAsync(ImportColumn importColumn)
        {
            if (importColumn == null)
                throw new ArgumentNullException(nameof(importColumn));

            await _importColumnMaprepository.DeleteAsync(importColumn);

        }

        public virtual async Task InsertImportColumnAsync(ImportColumn importColumn)
        {
            if (importColumn == null)
                throw new ArgumentNullException(nameof(importColumn));

            await _importColumnMaprepository.InsertAsync(importColumn);
        }

        public virtual async Task UpdateImportColumnAsync(ImportColumn importColumn)
        {
            if (importColumn == null)
                throw new ArgumentNullException(nameof(importColumn));

            await _importColumnMaprepository.UpdateAsync(importColumn);
        }
        #endregion

    }
}
