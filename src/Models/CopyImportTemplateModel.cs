/*
 * Holds the name to use when copying an import template, alongside the inherited entity Id; the
 * label comes from a locale resource key.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents copy import template model
    /// </summary>
    public record CopyImportTemplateModel : BaseNopEntityModel
    {
        #region Properties

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Name")]
        public string Name { get; set; }

        #endregion
    }
}
