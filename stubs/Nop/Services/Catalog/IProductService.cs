// Stand-in for nopCommerce 4.60 (Nop.Services): product service contract (members the plug-in calls).
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product service
    /// </summary>
    public partial interface IProductService
    {
        #region Products

        /// <summary>Gets a product (deleted ones included)</summary>
        Task<Product> GetProductByIdAsync(int productId);

        /// <summary>Gets a non-deleted product by SKU</summary>
        Task<Product> GetProductBySkuAsync(string sku);

        /// <summary>Inserts a product</summary>
        Task InsertProductAsync(Product product);

        /// <summary>Updates the product</summary>
        Task UpdateProductAsync(Product product);

        /// <summary>Sets Product.HasDiscountsApplied from the discount mappings and saves the product</summary>
        Task UpdateHasDiscountsAppliedAsync(Product product);

        #endregion

        #region Related and cross-sell products

        /// <summary>Gets related products of a product (mapped products that are deleted, or unpublished unless showHidden, are skipped)</summary>
        Task<IList<RelatedProduct>> GetRelatedProductsByProductId1Async(int productId1, bool showHidden = false);

        /// <summary>Inserts a related product</summary>
        Task InsertRelatedProductAsync(RelatedProduct relatedProduct);

        /// <summary>Updates a related product</summary>
        Task UpdateRelatedProductAsync(RelatedProduct relatedProduct);

        /// <summary>Deletes a related product</summary>
        Task DeleteRelatedProductAsync(RelatedProduct relatedProduct);

        /// <summary>Gets cross-sell products of a product</summary>
        Task<IList<CrossSellProduct>> GetCrossSellProductsByProductId1Async(int productId1, bool showHidden = false);

        /// <summary>Inserts a cross-sell product</summary>
        Task InsertCrossSellProductAsync(CrossSellProduct crossSellProduct);

        /// <summary>Deletes a cross-sell product</summary>
        Task DeleteCrossSellProductAsync(CrossSellProduct crossSellProduct);

        #endregion

        #region Tier prices

        /// <summary>Gets the tier prices of a product</summary>
        Task<IList<TierPrice>> GetTierPricesByProductAsync(int productId);

        /// <summary>Inserts a tier price</summary>
        Task InsertTierPriceAsync(TierPrice tierPrice);

        /// <summary>Deletes a tier price</summary>
        Task DeleteTierPriceAsync(TierPrice tierPrice);

        #endregion

        #region Product pictures

        /// <summary>Gets the picture mappings of a product, ordered by display order</summary>
        Task<IList<ProductPicture>> GetProductPicturesByProductIdAsync(int productId);

        /// <summary>Inserts a product picture mapping</summary>
        Task InsertProductPictureAsync(ProductPicture productPicture);

        /// <summary>Updates a product picture mapping</summary>
        Task UpdateProductPictureAsync(ProductPicture productPicture);

        /// <summary>Deletes a product picture mapping</summary>
        Task DeleteProductPictureAsync(ProductPicture productPicture);

        #endregion

        #region Discount mappings

        /// <summary>Gets the mapping of a discount to a product, or null</summary>
        Task<DiscountProductMapping> GetDiscountAppliedToProductAsync(int productId, int discountId);

        /// <summary>Inserts a discount-product mapping</summary>
        Task InsertDiscountProductMappingAsync(DiscountProductMapping discountProductMapping);

        /// <summary>Deletes a discount-product mapping</summary>
        Task DeleteDiscountProductMappingAsync(DiscountProductMapping discountProductMapping);

        #endregion
    }
}
