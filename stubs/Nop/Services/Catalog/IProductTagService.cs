// Stand-in for nopCommerce 4.60 (Nop.Services): product tag service contract (members the plug-in calls).
using Nop.Core.Domain.Catalog;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product tag service
    /// </summary>
    public partial interface IProductTagService
    {
        /// <summary>Gets all product tags; with a tag name, those whose name contains it (as nop does)</summary>
        Task<IList<ProductTag>> GetAllProductTagsAsync(string tagName = null);

        /// <summary>Gets the tags of a product</summary>
        Task<IList<ProductTag>> GetAllProductTagsByProductIdAsync(int productId);

        /// <summary>Deletes product tags (and their product mappings, as the database cascade does)</summary>
        Task DeleteProductTagsAsync(IList<ProductTag> productTags);

        /// <summary>Inserts a product-product tag mapping</summary>
        Task InsertProductProductTagMappingAsync(ProductProductTagMapping tagMapping);
    }
}
