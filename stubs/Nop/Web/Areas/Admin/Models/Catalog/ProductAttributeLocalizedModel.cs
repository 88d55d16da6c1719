// Stand-in for nopCommerce 4.60 (Nop.Web): localized product attribute model (property names are the locale keys).
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    /// <summary>
    /// Represents a localized product attribute model
    /// </summary>
    public partial record ProductAttributeLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
