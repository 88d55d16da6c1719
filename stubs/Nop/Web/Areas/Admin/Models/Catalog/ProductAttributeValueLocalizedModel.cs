// Stand-in for nopCommerce 4.60 (Nop.Web): localized product attribute value model (property names are the locale keys).
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    /// <summary>
    /// Represents a localized product attribute value model
    /// </summary>
    public partial record ProductAttributeValueLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        public string Name { get; set; }
    }
}
