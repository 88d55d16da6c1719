// Stand-in for nopCommerce 4.60 (Nop.Services): store service contract (members the plug-in calls).
using Nop.Core.Domain.Stores;

namespace Nop.Services.Stores
{
    /// <summary>
    /// Store service
    /// </summary>
    public partial interface IStoreService
    {
        /// <summary>Gets all (non-deleted) stores, ordered by display order</summary>
        Task<IList<Store>> GetAllStoresAsync();

        /// <summary>Gets a store</summary>
        Task<Store> GetStoreByIdAsync(int storeId);
    }
}
