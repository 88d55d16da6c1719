// Stand-in for nopCommerce 4.60 (Nop.Services): product attribute service contract (members the plug-in calls).
using Nop.Core;
using Nop.Core.Domain.Catalog;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product attribute service
    /// </summary>
    public partial interface IProductAttributeService
    {
        #region Product attributes

        /// <summary>Gets all product attributes, ordered by name</summary>
        Task<IPagedList<ProductAttribute>> GetAllProductAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue);

        /// <summary>Gets a product attribute</summary>
        Task<ProductAttribute> GetProductAttributeByIdAsync(int productAttributeId);

        /// <summary>Inserts a product attribute</summary>
        Task InsertProductAttributeAsync(ProductAttribute productAttribute);

        /// <summary>Updates the product attribute</summary>
        Task UpdateProductAttributeAsync(ProductAttribute productAttribute);

        #endregion

        #region Product attribute mappings

        /// <summary>Gets the attribute mappings of a product, ordered by display order</summary>
        Task<IList<ProductAttributeMapping>> GetProductAttributeMappingsByProductIdAsync(int productId);

        /// <summary>Inserts a product attribute mapping</summary>
        Task InsertProductAttributeMappingAsync(ProductAttributeMapping productAttributeMapping);

        /// <summary>Updates the product attribute mapping</summary>
        Task UpdateProductAttributeMappingAsync(ProductAttributeMapping productAttributeMapping);

        /// <summary>Deletes a product attribute mapping (and its values, as the database cascade does)</summary>
        Task DeleteProductAttributeMappingAsync(ProductAttributeMapping productAttributeMapping);

        #endregion

        #region Product attribute values

        /// <summary>Gets the values of a product attribute mapping, ordered by display order</summary>
        Task<IList<ProductAttributeValue>> GetProductAttributeValuesAsync(int productAttributeMappingId);

        /// <summary>Inserts a product attribute value</summary>
        Task InsertProductAttributeValueAsync(ProductAttributeValue productAttributeValue);

        /// <summary>Updates the product attribute value</summary>
        Task UpdateProductAttributeValueAsync(ProductAttributeValue productAttributeValue);

        /// <summary>Deletes a product attribute value</summary>
        Task DeleteProductAttributeValueAsync(ProductAttributeValue productAttributeValue);

        #endregion

        #region Predefined product attribute values

        /// <summary>Gets the predefined values of a product attribute, ordered by display order</summary>
        Task<IList<PredefinedProductAttributeValue>> GetPredefinedProductAttributeValuesAsync(int productAttributeId);

        #endregion

        #region Product attribute combinations

        /// <summary>Gets all attribute combinations of a product</summary>
        Task<IList<ProductAttributeCombination>> GetAllProductAttributeCombinationsAsync(int productId);

        /// <summary>Inserts a product attribute combination</summary>
        Task InsertProductAttributeCombinationAsync(ProductAttributeCombination combination);

        /// <summary>Updates a product attribute combination</summary>
        Task UpdateProductAttributeCombinationAsync(ProductAttributeCombination combination);

        /// <summary>Deletes a product attribute combination</summary>
        Task DeleteProductAttributeCombinationAsync(ProductAttributeCombination combination);

        #endregion
    }
}
