/*
 * Runs at application startup to bring an installed plugin's scheduled tasks and database up to
 * version 228. It returns early if the plugin is not found or not installed. Below that version,
 * it makes sure the import task exists with an 1800-second interval and removes the price
 * difference task. It then saves the new version and runs the versioned install scripts.
 */
using MelveVo.Plugin.Feed.ImportManager.Data;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using Nop.Core.Domain.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Plugins;
using Nop.Services.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager
{
    public class ImportManagerStartUpTask : IStartupTask
    {
        public void Execute()
        {
            var pluginDescriptor = EngineContext.Current.Resolve<IPluginService>().GetPluginDescriptorBySystemName<IPlugin>(PluginLog.SystemName);
            if (pluginDescriptor == null || !pluginDescriptor.Installed)
                return;

            var settingService = EngineContext.Current.Resolve<ISettingService>();
            var dataContext = EngineContext.Current.Resolve<ImportManagerObjectContext>();
            var settings = EngineContext.Current.Resolve<ImportManagerSettings>();

            if (settings.Version < 228)
            {
                var scheduleTaskService = EngineContext.Current.Resolve<IScheduleTaskService>();
                var importTaskDefinition = scheduleTaskService.GetTaskByType(ImportManagerDefaults.ImportTaskType);
                if (importTaskDefinition == null)
                {
                    scheduleTaskService.InsertTask(new ScheduleTask
                    {
                        Name = ImportManagerDefaults.ImportTaskName,
                        Seconds = 1800,
                        Type = ImportManagerDefaults.ImportTaskType,
                        Enabled = true,
                        StopOnError = false
                    });
                }
                else if (importTaskDefinition.Seconds != 1800)
                {
                    importTaskDefinition.Seconds = 1800;
                    scheduleTaskService.UpdateTask(importTaskDefinition);
                }

                var priceDiffTaskDefinition = scheduleTaskService.GetTaskByType(ImportManagerDefaults.PriceDifferenceTaskType);
                if (priceDiffTaskDefinition != null)
                    scheduleTaskService.DeleteTask(priceDiffTaskDefinition);

                // Once this version is stored, later startups skip the whole upgrade branch.
                settings.Version = 228;
                settingService.SaveSetting(settings);

                dataContext.UpdateInstallationScript(settings.Version);                
            }
        }

        public int Order => 100;
    }
}
