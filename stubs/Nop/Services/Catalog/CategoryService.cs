// Stand-in for nopCommerce 4.60 (Nop.Services): category service over the in-memory repositories.
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Category service
    /// </summary>
    public partial class CategoryService : ICategoryService
    {
        #region Fields

        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<DiscountCategoryMapping> _discountCategoryMappingRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;

        #endregion

        #region Ctor

        public CategoryService(IRepository<Category> categoryRepository,
            IRepository<DiscountCategoryMapping> discountCategoryMappingRepository,
            IRepository<ProductCategory> productCategoryRepository)
        {
            _categoryRepository = categoryRepository;
            _discountCategoryMappingRepository = discountCategoryMappingRepository;
            _productCategoryRepository = productCategoryRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<Category> GetCategoryByIdAsync(int categoryId)
        {
            return await _categoryRepository.GetByIdAsync(categoryId);
        }

        public virtual async Task InsertCategoryAsync(Category category)
        {
            await _categoryRepository.InsertAsync(category);
        }

        public virtual async Task UpdateCategoryAsync(Category category)
        {
            await _categoryRepository.UpdateAsync(category);
        }

        public virtual async Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false)
        {
            if (productId == 0)
                return new List<ProductCategory>();

            // In this stub, the showHidden filter checks only the Published flag and applies no
            // store mapping or ACL. The result is read afresh each time rather than cached, unlike
            // nopCommerce, which also filters by store and ACL when showHidden is false.
            return (from pc in _productCategoryRepository.Table
                    join c in _categoryRepository.Table on pc.CategoryId equals c.Id
                    where pc.ProductId == productId && !c.Deleted && (showHidden || c.Published)
                    orderby pc.DisplayOrder, pc.Id
                    select pc).ToList();
        }

        public virtual async Task InsertProductCategoryAsync(ProductCategory productCategory)
        {
            await _productCategoryRepository.InsertAsync(productCategory);
        }

        public virtual async Task UpdateProductCategoryAsync(ProductCategory productCategory)
        {
            await _productCategoryRepository.UpdateAsync(productCategory);
        }

        public virtual async Task DeleteProductCategoryAsync(ProductCategory productCategory)
        {
            await _productCategoryRepository.DeleteAsync(productCategory);
        }

        public virtual async Task<DiscountCategoryMapping> GetDiscountAppliedToCategoryAsync(int categoryId, int discountId)
        {
            return _discountCategoryMappingRepository.Table.FirstOrDefault(m => m.EntityId == categoryId && m.DiscountId == discountId);
        }

        public virtual async Task InsertDiscountCategoryMappingAsync(DiscountCategoryMapping discountCategoryMapping)
        {
            await _discountCategoryMappingRepository.InsertAsync(discountCategoryMapping);
        }

        public virtual async Task DeleteDiscountCategoryMappingAsync(DiscountCategoryMapping discountCategoryMapping)
        {
            await _discountCategoryMappingRepository.DeleteAsync(discountCategoryMapping);
        }

        #endregion
    }
}
