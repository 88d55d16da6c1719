// Stand-in for nopCommerce 4.60 (Nop.Services): product attribute service over the in-memory repositories.
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product attribute service
    /// </summary>
    public partial class ProductAttributeService : IProductAttributeService
    {
        #region Fields

        private readonly IRepository<PredefinedProductAttributeValue> _predefinedProductAttributeValueRepository;
        private readonly IRepository<ProductAttribute> _productAttributeRepository;
        private readonly IRepository<ProductAttributeCombination> _productAttributeCombinationRepository;
        private readonly IRepository<ProductAttributeMapping> _productAttributeMappingRepository;
        private readonly IRepository<ProductAttributeValue> _productAttributeValueRepository;

        #endregion

        #region Ctor

        public ProductAttributeService(IRepository<PredefinedProductAttributeValue> predefinedProductAttributeValueRepository,
            IRepository<ProductAttribute> productAttributeRepository,
            IRepository<ProductAttributeCombination> productAttributeCombinationRepository,
            IRepository<ProductAttributeMapping> productAttributeMappingRepository,
            IRepository<ProductAttributeValue> productAttributeValueRepository)
        {
            _predefinedProductAttributeValueRepository = predefinedProductAttributeValueRepository;
            _productAttributeRepository = productAttributeRepository;
            _productAttributeCombinationRepository = productAttributeCombinationRepository;
            _productAttributeMappingRepository = productAttributeMappingRepository;
            _productAttributeValueRepository = productAttributeValueRepository;
        }

        #endregion

        #region Methods

        #region Product attributes

        public virtual async Task<IPagedList<ProductAttribute>> GetAllProductAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue)
        {
            return await _productAttributeRepository.GetAllPagedAsync(query => query.OrderBy(pa => pa.Name), pageIndex, pageSize);
        }

        /// <summary>
        /// Nop caches this lookup by id, while this stub passes no cache key, so every call reads
        /// the repository.
        /// </summary>
        public virtual async Task<ProductAttribute> GetProductAttributeByIdAsync(int productAttributeId)
        {
            return await _productAttributeRepository.GetByIdAsync(productAttributeId);
        }

        public virtual async Task InsertProductAttributeAsync(ProductAttribute productAttribute)
        {
            await _productAttributeRepository.InsertAsync(productAttribute);
        }

        public virtual async Task UpdateProductAttributeAsync(ProductAttribute productAttribute)
        {
            await _productAttributeRepository.UpdateAsync(productAttribute);
        }

        #endregion

        #region Product attribute mappings

        /// <summary>
        /// Nop caches the mappings of each product, while here every call queries the repository
        /// again.
        /// </summary>
        public virtual async Task<IList<ProductAttributeMapping>> GetProductAttributeMappingsByProductIdAsync(int productId)
        {
            return await _productAttributeMappingRepository.GetAllAsync(query =>
                query.Where(pam => pam.ProductId == productId).OrderBy(pam => pam.DisplayOrder).ThenBy(pam => pam.Id));
        }

        public virtual async Task InsertProductAttributeMappingAsync(ProductAttributeMapping productAttributeMapping)
        {
            await _productAttributeMappingRepository.InsertAsync(productAttributeMapping);
        }

        public virtual async Task UpdateProductAttributeMappingAsync(ProductAttributeMapping productAttributeMapping)
        {
            await _productAttributeMappingRepository.UpdateAsync(productAttributeMapping);
        }

        public virtual async Task DeleteProductAttributeMappingAsync(ProductAttributeMapping productAttributeMapping)
        {
            //the database deletes the values with their mapping (cascade)
            await _productAttributeValueRepository.DeleteAsync(await GetProductAttributeValuesAsync(productAttributeMapping.Id));
            await _productAttributeMappingRepository.DeleteAsync(productAttributeMapping);
        }

        #endregion

        #region Product attribute values

        /// <summary>
        /// Nop caches the values of each mapping, while this stub reads them afresh on every call.
        /// </summary>
        public virtual async Task<IList<ProductAttributeValue>> GetProductAttributeValuesAsync(int productAttributeMappingId)
        {
            return await _productAttributeValueRepository.GetAllAsync(query =>
                query.Where(pav => pav.ProductAttributeMappingId == productAttributeMappingId).OrderBy(pav => pav.DisplayOrder).ThenBy(pav => pav.Id));
        }

        public virtual async Task InsertProductAttributeValueAsync(ProductAttributeValue productAttributeValue)
        {
            await _productAttributeValueRepository.InsertAsync(productAttributeValue);
        }

        public virtual async Task UpdateProductAttributeValueAsync(ProductAttributeValue productAttributeValue)
        {
            await _productAttributeValueRepository.UpdateAsync(productAttributeValue);
        }

        public virtual async Task DeleteProductAttributeValueAsync(ProductAttributeValue productAttributeValue)
        {
            await _productAttributeValueRepository.DeleteAsync(productAttributeValue);
        }

        #endregion

        #region Predefined product attribute values

        /// <summary>
        /// Nop caches these per attribute, while this stub does not.
        /// </summary>
        public virtual async Task<IList<PredefinedProductAttributeValue>> GetPredefinedProductAttributeValuesAsync(int productAttributeId)
        {
            return await _predefinedProductAttributeValueRepository.GetAllAsync(query =>
                query.Where(ppav => ppav.ProductAttributeId == productAttributeId).OrderBy(ppav => ppav.DisplayOrder).ThenBy(ppav => ppav.Id));
        }

        #endregion

        #region Product attribute combinations

        public virtual async Task<IList<ProductAttributeCombination>> GetAllProductAttributeCombinationsAsync(int productId)
        {
            if (productId == 0)
                return new List<ProductAttributeCombination>();

            return await _productAttributeCombinationRepository.GetAllAsync(query =>
                query.Where(c => c.ProductId == productId).OrderBy(c => c.Id));
        }

        public virtual async Task InsertProductAttributeCombinationAsync(ProductAttributeCombination combination)
        {
            await _productAttributeCombinationRepository.InsertAsync(combination);
        }

        public virtual async Task UpdateProductAttributeCombinationAsync(ProductAttributeCombination combination)
        {
            await _productAttributeCombinationRepository.UpdateAsync(combination);
        }

        public virtual async Task DeleteProductAttributeCombinationAsync(ProductAttributeCombination combination)
        {
            await _productAttributeCombinationRepository.DeleteAsync(combination);
        }

        #endregion

        #endregion
    }
}
