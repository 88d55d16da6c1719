/*
 * Serves the plug-in's settings page in the admin area. The GET action loads
 * ImportManagerSettings, maps them to the view model with AutoMapper, adds the current store's URL
 * and a registration flag, and renders a fixed view. The POST action loads the stored settings
 * again, maps the posted model onto them, saves them, shows a localized success notice and
 * redirects to the GET action. Both actions first check the AccessImportManager permission and
 * return the access-denied view when it fails.
 */
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Models;
using MelveVo.Plugin.Feed.ImportManager.Security;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Infrastructure.Mapper;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Controllers;

namespace MelveVo.Plugin.Feed.ImportManager.Controllers
{
    /// <summary>
    /// The plug-in's settings page (GetConfigurationPageUrl and the "Configure" menu item)
    /// </summary>
    public class ImportManagerSettingsController : BaseAdminController
    {
        #region Fields

        /// <summary>
        /// A full path makes View use this file directly instead of searching the controller's
        /// default view locations, which do not include the plug-in's folder.
        /// </summary>
        private const string VIEW_PATH = "~/Plugins/MelveVo.ImportManager/Views/ImportManagerSettings/Configure.cshtml";

        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly IPermissionService _permissionService;
        private readonly ISettingService _settingService;
        private readonly IStoreContext _storeContext;

        #endregion

        #region Ctor

        public ImportManagerSettingsController(ILocalizationService localizationService,
            INotificationService notificationService,
            IPermissionService permissionService,
            ISettingService settingService,
            IStoreContext storeContext)
        {
            _localizationService = localizationService;
            _notificationService = notificationService;
            _permissionService = permissionService;
            _settingService = settingService;
            _storeContext = storeContext;
        }

        #endregion

        #region Methods

        public async Task<IActionResult> Configure()
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var settings = await _settingService.LoadSettingAsync<ImportManagerSettings>();
            var model = AutoMapperConfiguration.Mapper.Map<ImportManagerSettingsModel>(settings);
            model.StoreUrl = (await _storeContext.GetCurrentStoreAsync()).Url;
            // The registration flag comes from a new TestDataPlugin instance on every page load
            // and is only shown; the POST action does not read it back.
            model.IsRegisted = new TestDataPlugin().IsRegisted;

            return View(VIEW_PATH, model);
        }

        [HttpPost]
        public async Task<IActionResult> Configure(ImportManagerSettingsModel model)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var settings = await _settingService.LoadSettingAsync<ImportManagerSettings>();
            // Mapping onto the loaded instance means that settings with no property on the model
            // keep their stored values instead of being reset to defaults.
            settings = AutoMapperConfiguration.Mapper.Map(model, settings);
            await _settingService.SaveSettingAsync(settings);

            _notificationService.SuccessNotification(await _localizationService.GetResourceAsync("Admin.Plugins.Saved"));

            // Redirecting after the save makes a browser refresh repeat the GET, not the POST, so
            // the settings are not saved a second time.
            return RedirectToAction("Configure");
        }

        #endregion
    }
}
