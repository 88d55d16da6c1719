// Stand-in for nopCommerce 4.60 (Nop.Services): plug-in descriptor (the host registers it in IPluginsInfo).
using Nop.Core.Infrastructure;

namespace Nop.Services.Plugins
{
    /// <summary>
    /// Plug-in descriptor
    /// </summary>
    public partial class PluginDescriptor
    {
        /// <summary>Gets or sets the plug-in group</summary>
        public virtual string Group { get; set; }

        /// <summary>Gets or sets the friendly name</summary>
        public virtual string FriendlyName { get; set; }

        /// <summary>Gets or sets the system name</summary>
        public virtual string SystemName { get; set; }

        /// <summary>Gets or sets the version</summary>
        public virtual string Version { get; set; }

        /// <summary>Gets or sets whether the plug-in is installed</summary>
        public virtual bool Installed { get; set; }

        /// <summary>Gets or sets the plug-in type (the IPlugin implementation)</summary>
        public virtual Type PluginType { get; set; }

        /// <summary>Gets an instance of the plug-in (built through the engine, its dependencies resolved), or null if it is not a TPlugin</summary>
        public virtual TPlugin Instance<TPlugin>() where TPlugin : class, IPlugin
        {
            if (EngineContext.Current.ResolveUnregistered(PluginType) is not TPlugin instance)
                return null;

            instance.PluginDescriptor = this;

            return instance;
        }
    }
}
