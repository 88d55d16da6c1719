/*
 * Carries the filters of an import template search: a template identifier, the chosen entity type
 * and import file type identifiers, and the option lists offered for those two choices.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import template search model
    /// </summary>
    public record ImportTemplateSearchModel : BaseSearchModel
    {
        #region Ctor

        /// <summary>
        /// Both option lists start empty rather than null, so code that fills or renders them can
        /// add to or enumerate them directly.
        /// </summary>
        public ImportTemplateSearchModel()
        {
            AvailableEntityTypes = new List<SelectListItem>();
            AvailableImportFileTypes = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        public int ImportTemplateId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.EntityType")]
        public int EntityTypeId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.ImportFileType")]
        public int ImportFileTypeId { get; set; }

        public IList<SelectListItem> AvailableEntityTypes { get; set; }

        public IList<SelectListItem> AvailableImportFileTypes { get; set; }

        #endregion
    }
}
