using Nop.Core;
using System;

namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the import report
    /// </summary>
    public class ImportReport : BaseEntity
    {
        /// <summary>
        /// Gets or sets the import template identifier
        /// </summary>
        public int ImportTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the report level identifier
        /// </summary>
        public int ReportLevelId { get; set; }

        /// <summary>
        /// Gets or sets the date and time of report creation
        /// </summary>
        public DateTime CreatedOnUtc { get; set; }

        /// <summary>
        /// Gets or sets the full message
        /// </summary>
        public string FullMessage { get; set; }

        /// <summary>
        /// Gets or sets the report level
        /// </summary>
        public ReportLevel ReportLevel
        {
            // The level is stored only as the integer. The cast is unchecked, so a stored number
            // that is not defined in ReportLevel comes back as an undefined value instead of
            // failing.
            get => (ReportLevel)ReportLevelId;
            set => ReportLevelId = (int)value;
        }
    }
}
