// Stand-in for nopCommerce 4.60 (Nop.Services): store service over the in-memory repository.
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Stores
{
    /// <summary>
    /// Store service
    /// </summary>
    public partial class StoreService : IStoreService
    {
        #region Fields

        private readonly IRepository<Store> _storeRepository;

        #endregion

        #region Ctor

        public StoreService(IRepository<Store> storeRepository)
        {
            _storeRepository = storeRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<Store>> GetAllStoresAsync()
        {
            return await _storeRepository.GetAllAsync(query => query.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id), includeDeleted: false);
        }

        public virtual async Task<Store> GetStoreByIdAsync(int storeId)
        {
            return await _storeRepository.GetByIdAsync(storeId, includeDeleted: false);
        }

        #endregion
    }
}
