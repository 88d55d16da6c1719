using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import report search model
    /// </summary>
    public record ImportReportSearchModel : BaseSearchModel
    {
        #region Properties

        /// <summary>
        /// Limits the search to reports of this import template.
        /// </summary>
        public int ImportTemplateId { get; set; }

        #endregion
    }
}
