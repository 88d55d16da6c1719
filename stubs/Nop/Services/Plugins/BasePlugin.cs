// Stand-in for nopCommerce 4.60 (Nop.Services): base class of plug-ins.
namespace Nop.Services.Plugins
{
    /// <summary>
    /// Base plug-in (install/uninstall/update do nothing; the host marks the descriptor installed)
    /// </summary>
    public abstract partial class BasePlugin : IPlugin
    {
        /// <summary>Gets a configuration page URL</summary>
        public virtual string GetConfigurationPageUrl()
        {
            return null;
        }

        /// <summary>Gets or sets the plug-in descriptor</summary>
        public virtual PluginDescriptor PluginDescriptor { get; set; }

        /// <summary>Installs the plug-in</summary>
        public virtual Task InstallAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>Uninstalls the plug-in</summary>
        public virtual Task UninstallAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>Updates the plug-in</summary>
        public virtual Task UpdateAsync(string currentVersion, string targetVersion)
        {
            return Task.CompletedTask;
        }
    }
}
