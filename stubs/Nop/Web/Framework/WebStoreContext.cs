// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): store context (the current store is the first store).
using Nop.Core;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Web.Framework
{
    /// <summary>
    /// Store context (registered scoped): the current store is the first non-deleted store by display order
    /// </summary>
    public partial class WebStoreContext : IStoreContext
    {
        #region Fields

        private readonly IRepository<Store> _storeRepository;

        private Store _cachedStore;

        #endregion

        #region Ctor

        public WebStoreContext(IRepository<Store> storeRepository)
        {
            _storeRepository = storeRepository;
        }

        #endregion

        #region Methods

        /// <summary>Gets the current store</summary>
        public virtual async Task<Store> GetCurrentStoreAsync()
        {
            return _cachedStore ??= (await _storeRepository.GetAllAsync(query => query.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id), includeDeleted: false))
                .FirstOrDefault();
        }

        #endregion
    }
}
