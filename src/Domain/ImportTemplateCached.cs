namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the cached object for import template
    /// </summary>
    public class ImportTemplateCached
    {

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public int Id{ get; set; }

        /// <summary>
        /// Gets or sets whether enable scheduler
        /// </summary>
        public bool EnableScheduler{ get; set; }

        /// <summary>
        /// Gets or sets whether enable backup
        /// </summary>
        public bool EnableBackUp { get; set; }

        /// <summary>
        /// Gets or sets the backup folder
        /// </summary>
        public string BackupFolder{ get; set; }

        /// <summary>
        /// Gets or sets the schedule settings XML
        /// </summary>
        public string SheduleSettingsXML{ get; set; }
    }
}
