namespace MelveVo.Plugin.Feed.ImportManager.Logger
{
    /// <summary>
    /// Represents the plug-in's identity constants
    /// </summary>
    public static class PluginLog
    {
        /// <summary>
        /// Gets the plug-in system name (plugin.json, permission record, warnings)
        /// </summary>
        public const string SystemName = "MelveVo.ImportManager";
    }
}
