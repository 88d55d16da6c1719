using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Runs import templates and keeps track of the running ones (registered as a singleton)
    /// </summary>
    public interface IImportManagerThread
    {
        /// <summary>
        /// Starts every scheduled import template whose schedule is due now
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task UploadAllTemplatesAsync();

        /// <summary>
        /// Imports the files of an import template (the run itself)
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="fake">Whether this is a trial run that writes nothing</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task ImportImportTemplateAsync(ImportTemplate importTemplate, bool fake = false);

        /// <summary>
        /// Gets a value indicating whether an import template is being imported now
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <returns>True when the template is running</returns>
        bool IsRunning(ImportTemplate importTemplate);

        /// <summary>
        /// Gets a value indicating whether a run-task request carries the key that RunAsync posts with
        /// </summary>
        /// <param name="key">Key of the request</param>
        /// <returns>True when it is the key</returns>
        bool IsTaskKey(string key);

        /// <summary>
        /// Asks the store to run an import template in the background
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="fake">Whether this is a trial run that writes nothing</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task RunAsync(ImportTemplate importTemplate, bool fake);
    }
}
