// Stand-in for nopCommerce 4.60 (Nop.Services): product tag service over the in-memory repositories.
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product tag service
    /// </summary>
    public partial class ProductTagService : IProductTagService
    {
        #region Fields

        private readonly IRepository<ProductProductTagMapping> _productProductTagMappingRepository;
        private readonly IRepository<ProductTag> _productTagRepository;

        #endregion

        #region Ctor

        public ProductTagService(IRepository<ProductProductTagMapping> productProductTagMappingRepository,
            IRepository<ProductTag> productTagRepository)
        {
            _productProductTagMappingRepository = productProductTagMappingRepository;
            _productTagRepository = productTagRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<ProductTag>> GetAllProductTagsAsync(string tagName = null)
        {
            var allProductTags = await _productTagRepository.GetAllAsync(query => query);

            if (!string.IsNullOrEmpty(tagName))
                allProductTags = allProductTags.Where(tag => tag.Name.Contains(tagName)).ToList();

            return allProductTags;
        }

        public virtual async Task<IList<ProductTag>> GetAllProductTagsByProductIdAsync(int productId)
        {
            return (from pt in _productTagRepository.Table
                    join ppt in _productProductTagMappingRepository.Table on pt.Id equals ppt.ProductTagId
                    where ppt.ProductId == productId
                    orderby pt.Id
                    select pt).ToList();
        }

        public virtual async Task DeleteProductTagsAsync(IList<ProductTag> productTags)
        {
            ArgumentNullException.ThrowIfNull(productTags);

            foreach (var productTag in productTags)
            {
                //the database deletes the product mappings with their tag (cascade)
                await _productProductTagMappingRepository.DeleteAsync(_productProductTagMappingRepository.Table
                    .Where(ppt => ppt.ProductTagId == productTag.Id).ToList());
                await _productTagRepository.DeleteAsync(productTag);
            }
        }

        public virtual async Task InsertProductProductTagMappingAsync(ProductProductTagMapping tagMapping)
        {
            await _productProductTagMappingRepository.InsertAsync(tagMapping);
        }

        #endregion
    }
}
