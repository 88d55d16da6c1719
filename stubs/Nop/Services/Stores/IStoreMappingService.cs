// Stand-in for nopCommerce 4.60 (Nop.Services): store mapping service contract (members the plug-in calls).
using Nop.Core;
using Nop.Core.Domain.Stores;

namespace Nop.Services.Stores
{
    /// <summary>
    /// Store mapping service
    /// </summary>
    public partial interface IStoreMappingService
    {
        /// <summary>Gets the store mappings of an entity (a new, mutable list)</summary>
        Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;

        /// <summary>Maps an entity to a store</summary>
        Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;

        /// <summary>Deletes a store mapping</summary>
        Task DeleteStoreMappingAsync(StoreMapping storeMapping);
    }
}
