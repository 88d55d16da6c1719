// Stand-in for nopCommerce 4.60 (Nop.Services): plug-in contract.
namespace Nop.Services.Plugins
{
    /// <summary>
    /// A plug-in
    /// </summary>
    public partial interface IPlugin
    {
        /// <summary>Gets a configuration page URL</summary>
        string GetConfigurationPageUrl();

        /// <summary>Gets or sets the plug-in descriptor (set by PluginDescriptor.Instance)</summary>
        PluginDescriptor PluginDescriptor { get; set; }

        /// <summary>Installs the plug-in</summary>
        Task InstallAsync();

        /// <summary>Uninstalls the plug-in</summary>
        Task UninstallAsync();

        /// <summary>Updates the plug-in</summary>
        Task UpdateAsync(string currentVersion, string targetVersion);
    }
}
