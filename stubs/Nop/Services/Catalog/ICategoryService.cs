// Stand-in for nopCommerce 4.60 (Nop.Services): category service contract (members the plug-in calls).
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Category service
    /// </summary>
    public partial interface ICategoryService
    {
        /// <summary>Gets a category (deleted ones included)</summary>
        Task<Category> GetCategoryByIdAsync(int categoryId);

        /// <summary>Inserts a category</summary>
        Task InsertCategoryAsync(Category category);

        /// <summary>Updates a category</summary>
        Task UpdateCategoryAsync(Category category);

        /// <summary>Gets the category mappings of a product (deleted categories, and unpublished ones unless showHidden, are skipped)</summary>
        Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false);

        /// <summary>Inserts a product category mapping</summary>
        Task InsertProductCategoryAsync(ProductCategory productCategory);

        /// <summary>Updates a product category mapping</summary>
        Task UpdateProductCategoryAsync(ProductCategory productCategory);

        /// <summary>Deletes a product category mapping</summary>
        Task DeleteProductCategoryAsync(ProductCategory productCategory);

        /// <summary>Gets the mapping of a discount to a category</summary>
        Task<DiscountCategoryMapping> GetDiscountAppliedToCategoryAsync(int categoryId, int discountId);

        /// <summary>Inserts a discount-category mapping</summary>
        Task InsertDiscountCategoryMappingAsync(DiscountCategoryMapping discountCategoryMapping);

        /// <summary>Deletes a discount-category mapping</summary>
        Task DeleteDiscountCategoryMappingAsync(DiscountCategoryMapping discountCategoryMapping);
    }
}
