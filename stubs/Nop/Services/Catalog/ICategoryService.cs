// Stand-in for nopCommerce 4.60 (Nop.Services): category service contract (members the plug-in calls).
using Nop.Core.Domain.Catalog;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Category service
    /// </summary>
    public partial interface ICategoryService
    {
        /// <summary>Gets a category (deleted ones included)</summary>
        Task<Category> GetCategoryByIdAsync(int categoryId);

        /// <summary>Gets the category mappings of a product (deleted categories, and unpublished ones unless showHidden, are skipped)</summary>
        Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false);

        /// <summary>Inserts a product category mapping</summary>
        Task InsertProductCategoryAsync(ProductCategory productCategory);

        /// <summary>Updates a product category mapping</summary>
        Task UpdateProductCategoryAsync(ProductCategory productCategory);

        /// <summary>Deletes a product category mapping</summary>
        Task DeleteProductCategoryAsync(ProductCategory productCategory);
    }
}
