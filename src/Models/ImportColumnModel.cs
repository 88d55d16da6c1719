/*
 * Holds one column mapping of an import template for admin forms: the source column name, the
 * chosen destination as both id and display text, and the options offered for that destination.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import column model
    /// </summary>
    public record ImportColumnModel : BaseNopEntityModel
    {
        #region Ctor

        public ImportColumnModel()
        {
            // Starts with an empty list, so code that adds or reads options does not meet null
            // unless the property is reassigned.
            AvailableColumnDestinations = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        public int ImportTemplateId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportColumn.Fields.ColumnSource")]
        public string ColumnSource { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportColumn.Fields.ColumnDestination")]
        public string ColumnDestinationId { get; set; }

        /// <summary>
        /// Shares its label key with ColumnDestinationId; this one carries text for display, while
        /// that one carries the selected value.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportColumn.Fields.ColumnDestination")]
        public string ColumnDestination { get; set; }

        public IList<SelectListItem> AvailableColumnDestinations { get; set; }

        #endregion
    }
}
