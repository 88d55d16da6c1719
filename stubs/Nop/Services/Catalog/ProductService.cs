// Stand-in for nopCommerce 4.60 (Nop.Services): product service over the in-memory repositories.
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product service
    /// </summary>
    public partial class ProductService : IProductService
    {
        #region Fields

        private readonly IRepository<CrossSellProduct> _crossSellProductRepository;
        private readonly IRepository<DiscountProductMapping> _discountProductMappingRepository;
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductPicture> _productPictureRepository;
        private readonly IRepository<RelatedProduct> _relatedProductRepository;
        private readonly IRepository<TierPrice> _tierPriceRepository;

        #endregion

        #region Ctor

        /// <summary>
        /// This stub takes only the six repositories, while the nopCommerce ProductService
        /// constructor also takes many other services and settings, so code that builds it by hand
        /// will not match the real one.
        /// </summary>
        public ProductService(IRepository<CrossSellProduct> crossSellProductRepository,
            IRepository<DiscountProductMapping> discountProductMappingRepository,
            IRepository<Product> productRepository,
            IRepository<ProductPicture> productPictureRepository,
            IRepository<RelatedProduct> relatedProductRepository,
            IRepository<TierPrice> tierPriceRepository)
        {
            _crossSellProductRepository = crossSellProductRepository;
            _discountProductMappingRepository = discountProductMappingRepository;
            _productRepository = productRepository;
            _productPictureRepository = productPictureRepository;
            _relatedProductRepository = relatedProductRepository;
            _tierPriceRepository = tierPriceRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<Product> GetProductByIdAsync(int productId)
        {
            return await _productRepository.GetByIdAsync(productId);
        }

        public virtual async Task<Product> GetProductBySkuAsync(string sku)
        {
            if (string.IsNullOrEmpty(sku))
                return null;

            sku = sku.Trim();

            return _productRepository.Table.Where(p => !p.Deleted && p.Sku == sku).OrderBy(p => p.Id).FirstOrDefault();
        }

        public virtual async Task InsertProductAsync(Product product)
        {
            await _productRepository.InsertAsync(product);
        }

        public virtual async Task UpdateProductAsync(Product product)
        {
            await _productRepository.UpdateAsync(product);
        }

        public virtual async Task UpdateHasDiscountsAppliedAsync(Product product)
        {
            ArgumentNullException.ThrowIfNull(product);

            product.HasDiscountsApplied = _discountProductMappingRepository.Table.Any(m => m.EntityId == product.Id);
            await UpdateProductAsync(product);
        }

        public virtual async Task<IList<RelatedProduct>> GetRelatedProductsByProductId1Async(int productId1, bool showHidden = false)
        {
            return (from rp in _relatedProductRepository.Table
                    join p in _productRepository.Table on rp.ProductId2 equals p.Id
                    where rp.ProductId1 == productId1 && !p.Deleted && (showHidden || p.Published)
                    orderby rp.DisplayOrder, rp.Id
                    select rp).ToList();
        }

        public virtual async Task InsertRelatedProductAsync(RelatedProduct relatedProduct)
        {
            await _relatedProductRepository.InsertAsync(relatedProduct);
        }

        public virtual async Task UpdateRelatedProductAsync(RelatedProduct relatedProduct)
        {
            await _relatedProductRepository.UpdateAsync(relatedProduct);
        }

        public virtual async Task DeleteRelatedProductAsync(RelatedProduct relatedProduct)
        {
            await _relatedProductRepository.DeleteAsync(relatedProduct);
        }

        public virtual async Task<IList<CrossSellProduct>> GetCrossSellProductsByProductId1Async(int productId1, bool showHidden = false)
        {
            return (from csp in _crossSellProductRepository.Table
                    join p in _productRepository.Table on csp.ProductId2 equals p.Id
                    where csp.ProductId1 == productId1 && !p.Deleted && (showHidden || p.Published)
                    orderby csp.Id
                    select csp).ToList();
        }

        public virtual async Task InsertCrossSellProductAsync(CrossSellProduct crossSellProduct)
        {
            await _crossSellProductRepository.InsertAsync(crossSellProduct);
        }

        public virtual async Task DeleteCrossSellProductAsync(CrossSellProduct crossSellProduct)
        {
            await _crossSellProductRepository.DeleteAsync(crossSellProduct);
        }

        public virtual async Task<IList<TierPrice>> GetTierPricesByProductAsync(int productId)
        {
            return await _tierPriceRepository.GetAllAsync(query => query.Where(tp => tp.ProductId == productId));
        }

        public virtual async Task InsertTierPriceAsync(TierPrice tierPrice)
        {
            await _tierPriceRepository.InsertAsync(tierPrice);
        }

        public virtual async Task DeleteTierPriceAsync(TierPrice tierPrice)
        {
            await _tierPriceRepository.DeleteAsync(tierPrice);
        }

        public virtual async Task<IList<ProductPicture>> GetProductPicturesByProductIdAsync(int productId)
        {
            return await _productPictureRepository.GetAllAsync(query =>
                query.Where(pp => pp.ProductId == productId).OrderBy(pp => pp.DisplayOrder).ThenBy(pp => pp.Id));
        }

        public virtual async Task InsertProductPictureAsync(ProductPicture productPicture)
        {
            await _productPictureRepository.InsertAsync(productPicture);
        }

        public virtual async Task UpdateProductPictureAsync(ProductPicture productPicture)
        {
            await _productPictureRepository.UpdateAsync(productPicture);
        }

        public virtual async Task DeleteProductPictureAsync(ProductPicture productPicture)
        {
            await _productPictureRepository.DeleteAsync(productPicture);
        }

        public virtual async Task<DiscountProductMapping> GetDiscountAppliedToProductAsync(int productId, int discountId)
        {
            return _discountProductMappingRepository.Table.FirstOrDefault(m => m.EntityId == productId && m.DiscountId == discountId);
        }

        public virtual async Task InsertDiscountProductMappingAsync(DiscountProductMapping discountProductMapping)
        {
            await _discountProductMappingRepository.InsertAsync(discountProductMapping);
        }

        public virtual async Task DeleteDiscountProductMappingAsync(DiscountProductMapping discountProductMapping)
        {
            await _discountProductMappingRepository.DeleteAsync(discountProductMapping);
        }

        #endregion
    }
}
