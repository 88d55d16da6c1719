/*
 * Adds a warning to the admin system-warnings list when the plugin reports an expired or
 * unregistered state. A new TestDataPlugin is created on each event; expiry is checked first, so
 * an expired plugin shows only the expiry message. When neither condition holds, the text stays
 * empty and nothing is added.
 */
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Models.Common;
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Logger;

namespace MelveVo.Plugin.Feed.ImportManager
{
    public class SystemWarningCreatedEventConsumer : IConsumer<SystemWarningCreatedEvent>
    {
        #region Fields
        private readonly ILocalizationService _localizationservice;
        #endregion

        #region Ctor
        public SystemWarningCreatedEventConsumer(ILocalizationService localizationService)
        {
            _localizationservice = localizationService;
        }
        #endregion

        public async Task HandleEventAsync(SystemWarningCreatedEvent eventMessage)
        {
            var text = "";

            var tst = new TestDataPlugin();

            if (tst.IsExpired)
                text = await _localizationservice.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.IsExpired");
            else
            if (!tst.IsRegisted)
                text = await _localizationservice.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.IsNoRegisted");

            if (string.IsNullOrEmpty(text))
                return;

            // DontEncode lets the localized text render without HTML encoding; the shown text is
            // SystemName, a period and a space, then the message, e.g. "Name. Message".
            eventMessage.SystemWarnings.Add(new SystemWarningModel
            {
                Level = SystemWarningLevel.Warning,
                Text = PluginLog.SystemName + ". " + text,
                DontEncode = true
            });
        }
    }
}
