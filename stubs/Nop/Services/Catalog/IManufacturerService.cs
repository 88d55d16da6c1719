// Stand-in for nopCommerce 4.60 (Nop.Services): manufacturer service contract (members the plug-in calls).
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Manufacturer service
    /// </summary>
    public partial interface IManufacturerService
    {
        /// <summary>Gets a manufacturer (deleted ones included)</summary>
        Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);

        /// <summary>Inserts a manufacturer</summary>
        Task InsertManufacturerAsync(Manufacturer manufacturer);

        /// <summary>Updates the manufacturer</summary>
        Task UpdateManufacturerAsync(Manufacturer manufacturer);

        /// <summary>Gets the mapped manufacturer identifiers of each of the products: product id -> manufacturer ids</summary>
        Task<IDictionary<int, int[]>> GetProductManufacturerIdsAsync(int[] productIds);

        /// <summary>Gets the manufacturer mappings of a product (deleted manufacturers, and unpublished ones unless showHidden, are skipped)</summary>
        Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false);

        /// <summary>Inserts a product manufacturer mapping</summary>
        Task InsertProductManufacturerAsync(ProductManufacturer productManufacturer);

        /// <summary>Updates a product manufacturer mapping</summary>
        Task UpdateProductManufacturerAsync(ProductManufacturer productManufacturer);

        /// <summary>Deletes a product manufacturer mapping</summary>
        Task DeleteProductManufacturerAsync(ProductManufacturer productManufacturer);

        /// <summary>Gets the mapping of a discount to a manufacturer, or null</summary>
        Task<DiscountManufacturerMapping> GetDiscountAppliedToManufacturerAsync(int manufacturerId, int discountId);

        /// <summary>Inserts a discount-manufacturer mapping</summary>
        Task InsertDiscountManufacturerMappingAsync(DiscountManufacturerMapping discountManufacturerMapping);

        /// <summary>Deletes a discount-manufacturer mapping</summary>
        Task DeleteDiscountManufacturerMappingAsync(DiscountManufacturerMapping discountManufacturerMapping);
    }
}
