// Stand-in for nopCommerce 4.60 (Nop.Services): plug-in loading modes.
namespace Nop.Services.Plugins
{
    /// <summary>
    /// Which plug-ins to load
    /// </summary>
    public enum LoadPluginsMode
    {
        /// <summary>All (installed and not installed)</summary>
        All = 0,

        /// <summary>Installed only</summary>
        InstalledOnly = 10,

        /// <summary>Not installed only</summary>
        NotInstalledOnly = 20
    }
}
