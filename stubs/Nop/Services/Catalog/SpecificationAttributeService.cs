// Stand-in for nopCommerce 4.60 (Nop.Services): specification attribute service over the in-memory repositories.
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Specification attribute service
    /// </summary>
    public partial class SpecificationAttributeService : ISpecificationAttributeService
    {
        #region Fields

        private readonly IRepository<ProductSpecificationAttribute> _productSpecificationAttributeRepository;
        private readonly IRepository<SpecificationAttribute> _specificationAttributeRepository;
        private readonly IRepository<SpecificationAttributeOption> _specificationAttributeOptionRepository;

        #endregion

        #region Ctor

        public SpecificationAttributeService(IRepository<ProductSpecificationAttribute> productSpecificationAttributeRepository,
            IRepository<SpecificationAttribute> specificationAttributeRepository,
            IRepository<SpecificationAttributeOption> specificationAttributeOptionRepository)
        {
            _productSpecificationAttributeRepository = productSpecificationAttributeRepository;
            _specificationAttributeRepository = specificationAttributeRepository;
            _specificationAttributeOptionRepository = specificationAttributeOptionRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<SpecificationAttribute> GetSpecificationAttributeByIdAsync(int specificationAttributeId)
        {
            return await _specificationAttributeRepository.GetByIdAsync(specificationAttributeId);
        }

        public virtual async Task<IPagedList<SpecificationAttribute>> GetSpecificationAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue)
        {
            return await _specificationAttributeRepository.GetAllPagedAsync(query =>
                query.OrderBy(sa => sa.DisplayOrder).ThenBy(sa => sa.Id), pageIndex, pageSize);
        }

        public virtual async Task InsertSpecificationAttributeAsync(SpecificationAttribute specificationAttribute)
        {
            await _specificationAttributeRepository.InsertAsync(specificationAttribute);
        }

        public virtual async Task UpdateSpecificationAttributeAsync(SpecificationAttribute specificationAttribute)
        {
            await _specificationAttributeRepository.UpdateAsync(specificationAttribute);
        }

        public virtual async Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOption)
        {
            return await _specificationAttributeOptionRepository.GetByIdAsync(specificationAttributeOption);
        }

        public virtual async Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsBySpecificationAttributeAsync(int specificationAttributeId)
        {
            return _specificationAttributeOptionRepository.Table
                .Where(sao => sao.SpecificationAttributeId == specificationAttributeId)
                .OrderBy(sao => sao.DisplayOrder).ThenBy(sao => sao.Id)
                .ToList();
        }

        public virtual async Task InsertSpecificationAttributeOptionAsync(SpecificationAttributeOption specificationAttributeOption)
        {
            await _specificationAttributeOptionRepository.InsertAsync(specificationAttributeOption);
        }

        public virtual async Task UpdateSpecificationAttributeOptionAsync(SpecificationAttributeOption specificationAttributeOption)
        {
            await _specificationAttributeOptionRepository.UpdateAsync(specificationAttributeOption);
        }

        public virtual async Task<IList<ProductSpecificationAttribute>> GetProductSpecificationAttributesAsync(int productId = 0,
            int specificationAttributeOptionId = 0, bool? allowFiltering = null, bool? showOnProductPage = null)
        {
            return await _productSpecificationAttributeRepository.GetAllAsync(query =>
            {
                if (productId > 0)
                    query = query.Where(psa => psa.ProductId == productId);
                if (specificationAttributeOptionId > 0)
                    query = query.Where(psa => psa.SpecificationAttributeOptionId == specificationAttributeOptionId);
                if (allowFiltering.HasValue)
                    query = query.Where(psa => psa.AllowFiltering == allowFiltering.Value);
                if (showOnProductPage.HasValue)
                    query = query.Where(psa => psa.ShowOnProductPage == showOnProductPage.Value);

                return query.OrderBy(psa => psa.DisplayOrder).ThenBy(psa => psa.Id);
            });
        }

        public virtual async Task InsertProductSpecificationAttributeAsync(ProductSpecificationAttribute productSpecificationAttribute)
        {
            await _productSpecificationAttributeRepository.InsertAsync(productSpecificationAttribute);
        }

        public virtual async Task UpdateProductSpecificationAttributeAsync(ProductSpecificationAttribute productSpecificationAttribute)
        {
            await _productSpecificationAttributeRepository.UpdateAsync(productSpecificationAttribute);
        }

        public virtual async Task DeleteProductSpecificationAttributeAsync(ProductSpecificationAttribute productSpecificationAttribute)
        {
            await _productSpecificationAttributeRepository.DeleteAsync(productSpecificationAttribute);
        }

        #endregion
    }
}
