// Stand-in for nopCommerce 4.60 (Nop.Services): the plug-ins known to the application (filled by the host).
namespace Nop.Services.Plugins
{
    /// <summary>
    /// Plug-ins information (a singleton): the host adds a PluginDescriptor for each plug-in it loads
    /// </summary>
    public partial interface IPluginsInfo
    {
        /// <summary>Gets the plug-in descriptors</summary>
        IList<PluginDescriptor> PluginDescriptors { get; }
    }
}
