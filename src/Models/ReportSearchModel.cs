/*
 * Carries the filters of a search over import reports: an optional creation date range, a report
 * level identifier and the options for choosing that level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents report search model (the reports of all import templates)
    /// </summary>
    public record ReportSearchModel : BaseSearchModel
    {
        #region Ctor

        /// <summary>
        /// The level list starts empty rather than null, so it can be filled or enumerated without
        /// a null check.
        /// </summary>
        public ReportSearchModel()
        {
            AvailableReportLevels = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Nullable, so the form can leave either bound of the range unset.
        /// </summary>
        [NopResourceDisplayName("Admin.System.Log.List.CreatedOnFrom")]
        [UIHint("DateNullable")]
        public DateTime? CreatedOnFrom { get; set; }

        [NopResourceDisplayName("Admin.System.Log.List.CreatedOnTo")]
        [UIHint("DateNullable")]
        public DateTime? CreatedOnTo { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportReport.Fields.ReportLevel")]
        public int ReportLevelId { get; set; }

        public IList<SelectListItem> AvailableReportLevels { get; set; }

        #endregion
    }
}
