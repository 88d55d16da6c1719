/*
 * Describes one import report entry for display: the template it belongs to, by id and by name,
 * its level as text, when it was created and its full message.
 */
using System;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import report model
    /// </summary>
    public record ImportReportModel : BaseNopEntityModel
    {
        #region Properties

        /// <summary>
        /// Numeric link to the template; ImportTemplate beside it carries the template as text for
        /// display.
        /// </summary>
        public int ImportTemplateId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportReport.Fields.ImportTemplate")]
        public string ImportTemplate { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportReport.Fields.ReportLevel")]
        public string ReportLevel { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportReport.Fields.CreatedOn")]
        public DateTime CreatedOn { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportReport.Fields.FullMessage")]
        public string FullMessage { get; set; }

        #endregion
    }
}
