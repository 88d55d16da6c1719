namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the column mapping object
    /// </summary>
    public class ColumnMapping
    {
        /// <summary>
        /// Gets or sets the column destination identifier
        /// </summary>
        public string ColumnDestinationId { get; set; }

        /// <summary>
        /// Gets or sets the column source id
        /// </summary>
        public int ColumnSourceId { get; set; }

        /// <summary>
        /// Gets or sets the column source name
        /// </summary>
        public string ColumnSourceName { get; set; }

        /// <summary>
        /// Gets or sets whether the exist mapping 
        /// </summary>
        public bool HasMapping { get; set; }
    }
}
