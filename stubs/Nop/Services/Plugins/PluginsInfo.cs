// Stand-in for nopCommerce 4.60 (Nop.Services): the plug-ins known to the application, kept in memory.
namespace Nop.Services.Plugins
{
    /// <summary>
    /// Plug-ins information (filled once by the host at start-up)
    /// </summary>
    public partial class PluginsInfo : IPluginsInfo
    {
        /// <summary>Gets the plug-in descriptors</summary>
        public virtual IList<PluginDescriptor> PluginDescriptors { get; } = new List<PluginDescriptor>();
    }
}
