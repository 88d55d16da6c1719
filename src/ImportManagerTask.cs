/*
 * Runs the plugin's import work when the scheduler fires: it first confirms through the plugin
 * service that the plugin is installed, then resolves the import thread and uploads all templates.
 * Any exception is logged and swallowed, so it does not propagate to the scheduler.
 */
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using Nop.Core.Domain.Localization;
using Nop.Services.Configuration;
using Nop.Services.Logging;
using Nop.Services.Localization;
using Nop.Services.ScheduleTasks;
using Nop.Core.Infrastructure;
using System;
using Nop.Services.Plugins;
using Nop.Core.Domain.Catalog;

namespace MelveVo.Plugin.Feed.ImportManager
{
    public class ImportManagerTask : IScheduleTask
    {
        private readonly IPluginService _pluginService;

        public ImportManagerTask(IPluginService pluginService)
        {
            _pluginService = pluginService;
        }

        public async Task ExecuteAsync()
        {
            try
            {
                var descriptor = await _pluginService.GetPluginDescriptorBySystemNameAsync<IPlugin>(PluginLog.SystemName, loadMode: LoadPluginsMode.InstalledOnly);

                // A missing or not-installed descriptor ends the run quietly, with nothing logged.
                if ((descriptor == null) || (!descriptor.Installed))
                   return;


                // The thread service is resolved from EngineContext on each run rather than
                // injected.
                var importManagerThread = EngineContext.Current.Resolve<IImportManagerThread>();
                await importManagerThread.UploadAllTemplatesAsync();
             
            }
            catch (Exception ex)
            {
                await EngineContext.Current.Resolve<ILogger>().ErrorAsync("Error. Import Manager Task.", ex);
            }

        }
    }
}
