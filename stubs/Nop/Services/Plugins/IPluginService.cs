// Stand-in for nopCommerce 4.60 (Nop.Services): plug-in service contract (members the plug-in calls).
namespace Nop.Services.Plugins
{
    /// <summary>
    /// Plug-in service
    /// </summary>
    public partial interface IPluginService
    {
        /// <summary>Gets the descriptor of a plug-in of type TPlugin by system name, filtered by the load mode; null if there is none</summary>
        Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName,
            LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin;
    }
}
