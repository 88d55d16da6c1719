// Stand-in for nopCommerce 4.60 (Nop.Services): plug-in service over the descriptors the host registered.
namespace Nop.Services.Plugins
{
    /// <summary>
    /// Plug-in service
    /// </summary>
    public partial class PluginService : IPluginService
    {
        #region Fields

        private readonly IPluginsInfo _pluginsInfo;

        #endregion

        #region Ctor

        public PluginService(IPluginsInfo pluginsInfo)
        {
            _pluginsInfo = pluginsInfo;
        }

        #endregion

        #region Methods

        public virtual async Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName,
            LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly) where TPlugin : class, IPlugin
        {
            // This filters only by system name, install state and plug-in type; nopCommerce also
            // filters by customer roles, store and plug-in group.
            return _pluginsInfo.PluginDescriptors.FirstOrDefault(descriptor =>
                (descriptor.SystemName?.Equals(systemName, StringComparison.InvariantCultureIgnoreCase) ?? false)
                && (loadMode == LoadPluginsMode.All
                    || loadMode == LoadPluginsMode.InstalledOnly && descriptor.Installed
                    || loadMode == LoadPluginsMode.NotInstalledOnly && !descriptor.Installed)
                && descriptor.PluginType != null && typeof(TPlugin).IsAssignableFrom(descriptor.PluginType));
        }

        #endregion
    }
}
