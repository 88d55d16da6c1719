// Stand-in for nopCommerce 4.60 (Nop.Web): localized product attribute mapping model (property names are the locale keys).
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    /// <summary>
    /// Represents a localized product attribute mapping model
    /// </summary>
    public partial record ProductAttributeMappingLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        public string TextPrompt { get; set; }

        public string DefaultValue { get; set; }
    }
}
