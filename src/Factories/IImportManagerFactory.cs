using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Factories
{
    /// <summary>
    /// Represents the import manager model factory
    /// </summary>
    public interface IImportManagerFactory
    {
        /// <summary>
        /// Prepares the import template search model
        /// </summary>
        /// <param name="searchModel">Import template search model</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the search model</returns>
        Task<ImportTemplateSearchModel> PrepareImportTemplateSearchModelAsync(ImportTemplateSearchModel searchModel);

        /// <summary>
        /// Prepares the paged import template list model
        /// </summary>
        /// <param name="searchModel">Import template search model</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the list model</returns>
        Task<ImportTemplateListModel> PrepareImportTemplateListModelAsync(ImportTemplateSearchModel searchModel);

        /// <summary>
        /// Prepares the import template model
        /// </summary>
        /// <param name="model">Import template model</param>
        /// <param name="importTemplate">Import template; null for a new one</param>
        /// <param name="excludeProperties">Whether to skip the edit-page properties (lists, FTP and schedule settings)</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the model</returns>
        Task<ImportTemplateModel> PrepareImportTemplateModelAsync(ImportTemplateModel model, ImportTemplate importTemplate, bool excludeProperties);

        /// <summary>
        /// Prepares the paged report list model of one import template
        /// </summary>
        /// <param name="searchModel">Import report search model</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the list model</returns>
        Task<ImportReportListModel> PrepareImportReportListModelAsync(ImportReportSearchModel searchModel);

        /// <summary>
        /// Prepares the paged column mapping list model of one import template
        /// </summary>
        /// <param name="searchModel">Import column search model</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the list model</returns>
        Task<ImportColumnListModel> PrepareImportColumnListModelAsync(ImportColumnSearchModel searchModel);

        /// <summary>
        /// Prepares the report search model (all import templates)
        /// </summary>
        /// <param name="searchModel">Report search model</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the search model</returns>
        Task<ReportSearchModel> PrepareReportSearchModelAsync(ReportSearchModel searchModel);

        /// <summary>
        /// Prepares the paged report list model (all import templates)
        /// </summary>
        /// <param name="searchModel">Report search model</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains the list model</returns>
        Task<ReportListModel> PrepareReportListModelAsync(ReportSearchModel searchModel);
    }
}
