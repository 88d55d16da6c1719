// Stand-in for nopCommerce 4.60 (Nop.Services): tax category service over the in-memory repository.
using Nop.Core.Domain.Tax;
using Nop.Data;

namespace Nop.Services.Tax
{
    /// <summary>
    /// Tax category service
    /// </summary>
    public partial class TaxCategoryService : ITaxCategoryService
    {
        #region Fields

        private readonly IRepository<TaxCategory> _taxCategoryRepository;

        #endregion

        #region Ctor

        public TaxCategoryService(IRepository<TaxCategory> taxCategoryRepository)
        {
            _taxCategoryRepository = taxCategoryRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<TaxCategory>> GetAllTaxCategoriesAsync()
        {
            return await _taxCategoryRepository.GetAllAsync(query => query.OrderBy(tc => tc.DisplayOrder).ThenBy(tc => tc.Id));
        }

        #endregion
    }
}
