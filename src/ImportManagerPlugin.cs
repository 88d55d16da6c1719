/*
 * Registers the import plugin with the admin area: it builds the menu entries, points at the
 * settings page, and manages the plugin's setup data across install, uninstall and update. Install
 * adds locale resources, the permission record, a settings record and a recurring schedule task,
 * and uninstall removes them again. Update uses the Version setting as a marker: only a stored
 * value below 224 triggers the migration. That migration resets the task interval, removes a task
 * registered under a second type string and refreshes locale resources. Services are resolved from
 * EngineContext inside the methods, apart from the two injected through the constructor.
 */
using MelveVo.Plugin.Feed.ImportManager;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Security;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Services.Security;
using Nop.Web.Framework.Menu;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager
{
    /// <summary>
    /// Import manager plugin
    /// </summary>
    public class ImportManagerPlugin : BasePlugin, IMiscPlugin, IAdminMenuPlugin
    {
        #region Fields

        private readonly ISettingService _settingService;
        private readonly IWebHelper _webHelper;

        #endregion

        #region Ctor

        public ImportManagerPlugin(
            ISettingService settingService,
            IWebHelper webHelper)
        {
            _settingService = settingService;
            _webHelper = webHelper;
        }

        #endregion

        #region Methods

        public override string GetConfigurationPageUrl()
        {
            // The path is appended straight after the store location, so it relies on
            // GetStoreLocation returning a value that ends with a slash.
            return $"{_webHelper.GetStoreLocation()}Admin/ImportManagerSettings/Configure";
        }

        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            // Users without the import permission get no entries at all; the method returns before
            // touching rootNode.
            if (!await EngineContext.Current.Resolve<IPermissionService>().AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return;

            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            // The parent group is looked up by system name and reused if it is already under the
            // root, so the group is added only when no such node exists.
            var companyNode = rootNode.ChildNodes.FirstOrDefault(x => x.SystemName == "FenriNia");

            if (companyNode == null)
            {
                companyNode = new SiteMapNode
                {
                    Title = await localizationService.GetResourceAsync("Plugins.FenriNia.Admin.Common.CompanyName"),
                    ControllerName = "",
                    ActionName = "",
                    Visible = true,
                    RouteValues = new RouteValueDictionary() { { "area", null } },
                    SystemName = "FenriNia",
                    IconClass = "fas fa-cube"
                };
                rootNode.ChildNodes.Add(companyNode);
            }

            var pluginNode = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Plugins.FenriNia.Admin.Common.ImportManager"),
                ControllerName = "",
                ActionName = "",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ImportManager",
                IconClass = "far fa-dot-circle"
            };

            companyNode.ChildNodes.Add(pluginNode);
            // ChildNodes is replaced by a new list sorted by title, so the group's entries end up
            // in alphabetical order, e.g. titles B then A become A, B. Each call still appends a
            // fresh plugin node; only the parent is searched for first.
            companyNode.ChildNodes = companyNode.ChildNodes.OrderBy(p => p.Title).ToList();

            // The three leaf entries navigate through Url, with ControllerName and ActionName left
            // empty; the Configure entry points at the same path that GetConfigurationPageUrl
            // builds.
            var menubject = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Menu.SubMenu1"),
                ControllerName = "",
                ActionName = "",
                Url = "~/Admin/ImportManager/List",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ImportManager.List",
                IconClass = "far fa-circle"
            };

            pluginNode.ChildNodes.Add(menubject);

            menubject = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Menu.SubMenu2"),
                ControllerName = "",
                ActionName = "",
                Url = "~/Admin/ImportManager/LogList",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ImportManager.Report",
                IconClass = "far fa-circle"
            };

            pluginNode.ChildNodes.Add(menubject);

            menubject = new SiteMapNode
            {
                Title = await localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Menu.Configure"),
                ControllerName = "",
                ActionName = "",
                Url = "~/Admin/ImportManagerSettings/Configure",
                Visible = true,
                RouteValues = new RouteValueDictionary() { { "area", null } },
                SystemName = "MelveVo.ImportManager.Configure",
                IconClass = "far fa-circle"
            };

            pluginNode.ChildNodes.Add(menubject);
        }

        public override async Task InstallAsync()
        {
            await InstallLocaleResources.InstallAsync();

            var settingService = EngineContext.Current.Resolve<ISettingService>();
            await EngineContext.Current.Resolve<IPermissionService>().InstallPermissionsAsync(new ImportManagerPermissionProvider());


            // The stored Version equals the 224 threshold checked in UpdateAsync, so a fresh
            // install skips that migration.
            await settingService.SaveSettingAsync(new ImportManagerSettings
            {
                SerialNumber = "123456789",
                showDebugInfo = false,
                Version = 224
            });

            var scheduleTaskService = EngineContext.Current.Resolve<IScheduleTaskService>();

            // The task is added only when none exists for this type string, so installing over a
            // leftover task does not create a second one. It runs every 1800 seconds (30 minutes),
            // and StopOnError false keeps it scheduled after a failed run.
            if ((await scheduleTaskService.GetTaskByTypeAsync("MelveVo.Plugin.Feed.ImportManager.ImportManagerTask")) == null)
            {
                await scheduleTaskService.InsertTaskAsync(new Nop.Core.Domain.ScheduleTasks.ScheduleTask
                {
                    Name = "Import Manager",
                    Seconds = 1800,
                    Type = "MelveVo.Plugin.Feed.ImportManager.ImportManagerTask",
                    Enabled = true,
                    StopOnError = false
                });
            }

            await base.InstallAsync();
        }

        /// <summary>
        /// Uninstall plugin
        /// </summary>
        public override async Task UninstallAsync()
        {
            await InstallLocaleResources.UnInstallAsync("MelveVo.Plugin.Feed.ImportManager");

            var scheduleTaskService = EngineContext.Current.Resolve<IScheduleTaskService>();

            // The task is looked up by the same type string used at install; if it is already
            // gone, the delete is skipped.
            var task = await scheduleTaskService.GetTaskByTypeAsync("MelveVo.Plugin.Feed.ImportManager.ImportManagerTask");

            if (task != null)
                await scheduleTaskService.DeleteTaskAsync(task);

            await EngineContext.Current.Resolve<IPermissionService>().UninstallPermissionsAsync(new ImportManagerPermissionProvider());


            // Deleting the settings also removes the stored Version, so a later install starts
            // again from the value written in InstallAsync.
            await EngineContext.Current.Resolve<ISettingService>().DeleteSettingAsync<ImportManagerSettings>();
            await base.UninstallAsync();
        }

        public override async Task UpdateAsync(string currentVersion, string targetVersion)
        {
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            var importManagerSettings = EngineContext.Current.Resolve<ImportManagerSettings>();

            // Only a stored Version below 224 runs the migration; for example 223 enters this
            // block, while 224 or more leaves the method without changes.
            if (importManagerSettings.Version < 224)
            {
                importManagerSettings.Version = 224;
                // The new Version is saved before the task and locale steps, so a later call skips
                // this block even if one of those steps does not complete.
                await settingService.SaveSettingAsync(importManagerSettings);

                var scheduleTaskService = EngineContext.Current.Resolve<IScheduleTaskService>();

                var scheduleTask = await scheduleTaskService.GetTaskByTypeAsync("MelveVo.Plugin.Feed.ImportManager.ImportManagerTask");

                if (scheduleTask == null)
                {
                    await scheduleTaskService.InsertTaskAsync(new Nop.Core.Domain.ScheduleTasks.ScheduleTask
                    {
                        Name = "Import Manager",
                        Seconds = 1800,
                        Type = "MelveVo.Plugin.Feed.ImportManager.ImportManagerTask",
                        Enabled = true,
                        StopOnError = false
                    });
                }
                else
                if (scheduleTask.Seconds != 1800)
                {
                    // An existing task keeps its other fields; only the interval is reset, e.g. a
                    // task at 3600 seconds is changed to 1800.
                    scheduleTask.Seconds = 1800;
                    await scheduleTaskService.UpdateTaskAsync(scheduleTask);
                }

                // A task registered under the type string that also names the assembly is removed,
                // leaving only the entry keyed by the short type string checked above.
                scheduleTask = await scheduleTaskService.GetTaskByTypeAsync("MelveVo.Plugin.Feed.ImportManager.ImportManagerTask, MelveVo.Plugin.Feed.ImportManager");

                if (scheduleTask != null)
                    await scheduleTaskService.DeleteTaskAsync(scheduleTask);

                await InstallLocaleResources.UpdateAsync();
            }
        }
        #endregion
    }
}
