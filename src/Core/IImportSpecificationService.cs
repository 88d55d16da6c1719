using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Represents the specification attribute import service
    /// </summary>
    public partial interface IImportSpecificationService
    {
        /// <summary>
        /// Import one row
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="row">File row</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains whether the entity was imported and the error text</returns>
        Task<(bool entityIsImported, string errorMessage)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row);

        /// <summary>
        /// Clear the values cached during a run
        /// </summary>
        void ClearVariables();
    }
}
