using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import column search model
    /// </summary>
    public record ImportColumnSearchModel : BaseSearchModel
    {
        #region Properties

        /// <summary>
        /// Limits the search to columns of this import template.
        /// </summary>
        public int ImportTemplateId { get; set; }

        #endregion
    }
}
