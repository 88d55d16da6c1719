// Stand-in for nopCommerce 4.60 (Nop.Web): localized specification attribute option model (property names are the locale keys).
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    /// <summary>
    /// Represents a localized specification attribute option model
    /// </summary>
    public partial record SpecificationAttributeOptionLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        public string Name { get; set; }
    }
}
