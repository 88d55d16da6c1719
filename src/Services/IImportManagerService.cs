using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core;

namespace MelveVo.Plugin.Feed.ImportManager.Services
{
    /// <summary>
    /// Import manager service: import templates, their column mappings and the import reports
    /// </summary>
    public interface IImportManagerService
    {
        #region ImportTemplate

        /// <summary>
        /// Gets import templates
        /// </summary>
        /// <param name="entityTypeId">Entity type identifier; null or 0 to load all</param>
        /// <param name="importFileTypeId">Import file type identifier; null or 0 to load all</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="showHidden">A value indicating whether to show hidden records</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import templates</returns>
        Task<IPagedList<ImportTemplate>> GetAllImportTemplatesAsync(int? entityTypeId = null, int? importFileTypeId = null,
            int pageIndex = 0, int pageSize = int.MaxValue - 1, bool showHidden = false);

        /// <summary>
        /// Inserts an import template
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task InsertImportTemplateAsync(ImportTemplate importTemplate);

        /// <summary>
        /// Gets an import template
        /// </summary>
        /// <param name="importTemplateId">Import template identifier</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import template or null</returns>
        Task<ImportTemplate> GetImportTemplateByIdAsync(int importTemplateId);

        /// <summary>
        /// Updates an import template
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task UpdateImportTemplateAsync(ImportTemplate importTemplate);

        /// <summary>
        /// Deletes an import template
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task DeleteImportTemplateAsync(ImportTemplate importTemplate);

        #endregion

        #region ImportReport

        /// <summary>
        /// Gets import reports, newest first
        /// </summary>
        /// <param name="fromUtc">Created from (UTC); null to load all</param>
        /// <param name="toUtc">Created to (UTC); null to load all</param>
        /// <param name="reportLevel">Report level; null to load all</param>
        /// <param name="importTemplatetId">Import template identifier; 0 to load all</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import reports</returns>
        Task<IPagedList<ImportReport>> GetAllImportReportsAsync(DateTime? fromUtc = null,
            DateTime? toUtc = null, ReportLevel? reportLevel = null, int importTemplatetId = 0, int pageIndex = 0, int pageSize = int.MaxValue - 1);

        /// <summary>
        /// Gets an import report
        /// </summary>
        /// <param name="importReportId">Import report identifier</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import report or null</returns>
        Task<ImportReport> GetImportReportByIdAsync(int importReportId);

        /// <summary>
        /// Gets import reports by identifiers
        /// </summary>
        /// <param name="importReportIds">Import report identifiers</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import reports</returns>
        Task<IList<ImportReport>> GetImportReportByIdsAsync(int[] importReportIds);

        /// <summary>
        /// Deletes an import report
        /// </summary>
        /// <param name="importReport">Import report</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task DeleteImportReportAsync(ImportReport importReport);

        /// <summary>
        /// Deletes import reports
        /// </summary>
        /// <param name="importReports">Import reports</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task DeleteImportReportsAsync(IList<ImportReport> importReports);

        /// <summary>
        /// Inserts an import report
        /// </summary>
        /// <param name="importReport">Import report</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task InsertImportReportAsync(ImportReport importReport);

        /// <summary>
        /// Updates an import report
        /// </summary>
        /// <param name="importReport">Import report</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task UpdateImportReportAsync(ImportReport importReport);

        /// <summary>
        /// Deletes all import reports
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task ClearImportReportsAsync();

        #endregion

        #region ImportColumn

        /// <summary>
        /// Gets the column mappings of an import template, ordered by identifier
        /// </summary>
        /// <param name="importTemplatetId">Import template identifier; 0 to load all</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import columns</returns>
        Task<IList<ImportColumn>> GetImportColumnsByImportTemplateIdAsync(int importTemplatetId = 0);

        /// <summary>
        /// Gets a column mapping
        /// </summary>
        /// <param name="importColumnId">Import column identifier</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the import column or null</returns>
        Task<ImportColumn> GetImportColumnByIdAsync(int importColumnId);

        /// <summary>
        /// Deletes a column mapping
        /// </summary>
        /// <param name="importColumn">Import column</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task DeleteImportColumnAsync(ImportColumn importColumn);

        /// <summary>
        /// Inserts a column mapping
        /// </summary>
        /// <param name="importColumn">Import column</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task InsertImportColumnAsync(ImportColumn importColumn);

        /// <summary>
        /// Updates a column mapping
        /// </summary>
        /// <param name="importColumn">Import column</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task UpdateImportColumnAsync(ImportColumn importColumn);

        #endregion
    }
}
