using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Represents the category import service
    /// </summary>
    public partial interface IImportCategoryService
    {
        /// <summary>
        /// Import one row
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="row">File row</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains whether the entity was imported and the error text</returns>
        Task<(bool updateEntity, string errorMessage)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row);

        /// <summary>
        /// Clear the values cached during a run
        /// </summary>
        void ClearVariables();
    }
}
