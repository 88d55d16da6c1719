using Nop.Core;

namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the import column mapping
    /// </summary>
    public class ImportColumn : BaseEntity
    {
        /// <summary>
        /// Gets or sets the import template identifier
        /// </summary>
        public int ImportTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the column source 
        /// </summary>
        public string ColumnSource { get; set; }

        /// <summary>
        /// Gets or sets the column destination identifier
        /// </summary>
        public string ColumnDestinationId { get; set; }
    }
}
