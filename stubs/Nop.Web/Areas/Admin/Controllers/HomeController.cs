// Stand-in for nopCommerce 4.60's web host (Nop.Web): the admin home page with the admin menu and the system warnings.
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Events;
using Nop.Services.Plugins;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Areas.Admin.Models.Home;
using Nop.Web.Framework.Menu;

namespace Nop.Web.Areas.Admin.Controllers
{
    /// <summary>
    /// Admin home page
    /// </summary>
    public partial class HomeController : BaseAdminController
    {
        #region Fields

        private readonly IEventPublisher _eventPublisher;
        private readonly IPluginsInfo _pluginsInfo;

        #endregion

        #region Ctor

        public HomeController(IEventPublisher eventPublisher, IPluginsInfo pluginsInfo)
        {
            _eventPublisher = eventPublisher;
            _pluginsInfo = pluginsInfo;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the admin menu the installed plug-ins build and the system warnings their consumers add
        /// </summary>
        public virtual async Task<IActionResult> Index()
        {
            var rootNode = new SiteMapNode { SystemName = "Home", Title = "Home", Url = "~/Admin", Visible = true };
            var menuPlugins = _pluginsInfo.PluginDescriptors
                .Where(descriptor => descriptor.Installed && typeof(IAdminMenuPlugin).IsAssignableFrom(descriptor.PluginType))
                .Select(descriptor => descriptor.Instance<IAdminMenuPlugin>());
            foreach (var plugin in menuPlugins)
                await plugin.ManageSiteMapAsync(rootNode);

            var warningEvent = new SystemWarningCreatedEvent();
            await _eventPublisher.PublishAsync(warningEvent);

            return View(new AdminHomeModel { RootNode = rootNode, SystemWarnings = warningEvent.SystemWarnings });
        }

        #endregion
    }
}
