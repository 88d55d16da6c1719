using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Nop.Web.Framework.Controllers;

namespace MelveVo.Plugin.Feed.ImportManager.Controllers
{
    /// <summary>
    /// Runs an import template; the site calls it itself (ImportManagerThread.RunAsync), so it is anonymous and takes no antiforgery token;
    /// it runs only for the key that the thread posts with
    /// </summary>
    [IgnoreAntiforgeryToken]
    public class ImportManagerTaskController : BaseController
    {
        #region Fields

        private readonly IImportManagerService _importManagerService;
        private readonly IImportManagerThread _importManagerThread;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        #endregion

        #region Ctor

        public ImportManagerTaskController(IImportManagerService importManagerService,
            IImportManagerThread importManagerThread,
            IServiceScopeFactory serviceScopeFactory)
        {
            _importManagerService = importManagerService;
            _importManagerThread = importManagerThread;
            _serviceScopeFactory = serviceScopeFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the import of the template in the background and returns at once
        /// </summary>
        /// <param name="id">Template identifier</param>
        /// <param name="fake">Whether it is a trial run</param>
        /// <param name="key">The key that ImportManagerThread.RunAsync posts with</param>
        [HttpPost]
        public async Task<IActionResult> RunTask(int id, bool fake, string key)
        {
            // With no antiforgery token and no login, this key is the only check; any other caller
            // gets 401 and nothing runs.
            if (!_importManagerThread.IsTaskKey(key))
                return Unauthorized();

            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(id);
            // An unknown or already running template still gets 200, so a repeated post starts no
            // second run.
            if (importTemplate == null || _importManagerThread.IsRunning(importTemplate))
                return Ok();

            //the import outlives the request: it runs in its own scope, without the request's context
            //(so that EngineContext resolves from the root provider, not from the finished request's scope)
            using (ExecutionContext.SuppressFlow())
            {
                // The task is not awaited, so the response goes back while the import runs.
                _ = Task.Run(async () =>
                {
                    // The scope is disposed when the task ends, not with the request, so its
                    // services stay valid for the whole run.
                    using var scope = _serviceScopeFactory.CreateScope();
                    try
                    {
                        // The template is loaded again through the task's own scope rather than
                        // reusing the one loaded through the request.
                        var template = await scope.ServiceProvider.GetRequiredService<IImportManagerService>().GetImportTemplateByIdAsync(id);
                        await scope.ServiceProvider.GetRequiredService<IImportManagerThread>().ImportImportTemplateAsync(template, fake);
                    }
                    catch (Exception exception)
                    {
                        // Nothing awaits this task, so an exception not logged here would go
                        // unseen.
                        await scope.ServiceProvider.GetRequiredService<Nop.Services.Logging.ILogger>()
                            .ErrorAsync($"Import Manager: the import of template {id} failed. {exception.Message}", exception);
                    }
                });
            }

            return Ok();
        }

        #endregion
    }
}
