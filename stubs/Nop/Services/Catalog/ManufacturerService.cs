// Stand-in for nopCommerce 4.60 (Nop.Services): manufacturer service over the in-memory repositories.
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Manufacturer service
    /// </summary>
    public partial class ManufacturerService : IManufacturerService
    {
        #region Fields

        private readonly IRepository<DiscountManufacturerMapping> _discountManufacturerMappingRepository;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;

        #endregion

        #region Ctor

        public ManufacturerService(IRepository<DiscountManufacturerMapping> discountManufacturerMappingRepository,
            IRepository<Manufacturer> manufacturerRepository,
            IRepository<ProductManufacturer> productManufacturerRepository)
        {
            _discountManufacturerMappingRepository = discountManufacturerMappingRepository;
            _manufacturerRepository = manufacturerRepository;
            _productManufacturerRepository = productManufacturerRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId)
        {
            return await _manufacturerRepository.GetByIdAsync(manufacturerId);
        }

        public virtual async Task InsertManufacturerAsync(Manufacturer manufacturer)
        {
            await _manufacturerRepository.InsertAsync(manufacturer);
        }

        public virtual async Task UpdateManufacturerAsync(Manufacturer manufacturer)
        {
            await _manufacturerRepository.UpdateAsync(manufacturer);
        }

        public virtual async Task<IDictionary<int, int[]>> GetProductManufacturerIdsAsync(int[] productIds)
        {
            return _productManufacturerRepository.Table
                .Where(pm => productIds.Contains(pm.ProductId))
                .ToList()
                .GroupBy(pm => pm.ProductId)
                .ToDictionary(g => g.Key, g => g.Select(pm => pm.ManufacturerId).ToArray());
        }

        public virtual async Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false)
        {
            if (productId == 0)
                return new List<ProductManufacturer>();

            // In this stub, when showHidden is false, only unpublished and deleted manufacturers
            // are left out. No store mapping or ACL is applied, unlike nopCommerce, which also
            // limits the result to the current store and the customer's roles. Nothing is cached
            // here either, so each call reads the repositories again.
            return (from pm in _productManufacturerRepository.Table
                    join m in _manufacturerRepository.Table on pm.ManufacturerId equals m.Id
                    where pm.ProductId == productId && !m.Deleted && (showHidden || m.Published)
                    orderby pm.DisplayOrder, pm.Id
                    select pm).ToList();
        }

        public virtual async Task InsertProductManufacturerAsync(ProductManufacturer productManufacturer)
        {
            await _productManufacturerRepository.InsertAsync(productManufacturer);
        }

        public virtual async Task UpdateProductManufacturerAsync(ProductManufacturer productManufacturer)
        {
            await _productManufacturerRepository.UpdateAsync(productManufacturer);
        }

        public virtual async Task DeleteProductManufacturerAsync(ProductManufacturer productManufacturer)
        {
            await _productManufacturerRepository.DeleteAsync(productManufacturer);
        }

        public virtual async Task<DiscountManufacturerMapping> GetDiscountAppliedToManufacturerAsync(int manufacturerId, int discountId)
        {
            return _discountManufacturerMappingRepository.Table.FirstOrDefault(m => m.EntityId == manufacturerId && m.DiscountId == discountId);
        }

        public virtual async Task InsertDiscountManufacturerMappingAsync(DiscountManufacturerMapping discountManufacturerMapping)
        {
            await _discountManufacturerMappingRepository.InsertAsync(discountManufacturerMapping);
        }

        public virtual async Task DeleteDiscountManufacturerMappingAsync(DiscountManufacturerMapping discountManufacturerMapping)
        {
            await _discountManufacturerMappingRepository.DeleteAsync(discountManufacturerMapping);
        }

        #endregion
    }
}
