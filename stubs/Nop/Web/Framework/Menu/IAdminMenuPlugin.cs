// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): plug-in that adds items to the admin menu.
using Nop.Services.Plugins;

namespace Nop.Web.Framework.Menu
{
    /// <summary>
    /// Interface for plugins which have some items in the admin area menu
    /// </summary>
    public partial interface IAdminMenuPlugin : IPlugin
    {
        /// <summary>
        /// Manage sitemap. You can use "SystemName" of menu items to manage existing sitemap or add a new one
        /// </summary>
        /// <param name="rootNode">Root node of the sitemap.</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task ManageSiteMapAsync(SiteMapNode rootNode);
    }
}
