// Stand-in for nopCommerce 4.60 (Nop.Services): product attribute parser contract (members the plug-in calls).
using Nop.Core.Domain.Catalog;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product attribute parser (nop's attributes XML: &lt;Attributes&gt;&lt;ProductAttribute ID="mappingId"&gt;&lt;ProductAttributeValue&gt;&lt;Value&gt;…)
    /// </summary>
    public partial interface IProductAttributeParser
    {
        /// <summary>Adds a value of an attribute mapping to the attributes XML and returns the new XML</summary>
        string AddProductAttribute(string attributesXml, ProductAttributeMapping productAttributeMapping, string value, int? quantity = null);

        /// <summary>Finds the attribute combination of a product that holds the same attributes and values, or null</summary>
        Task<ProductAttributeCombination> FindProductAttributeCombinationAsync(Product product, string attributesXml, bool ignoreNonCombinableAttributes = true);
    }
}
