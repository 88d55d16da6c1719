// Stand-in for nopCommerce 4.60 (Nop.Services): store mapping service over the in-memory repository.
using Nop.Core;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Stores
{
    /// <summary>
    /// Store mapping service
    /// </summary>
    public partial class StoreMappingService : IStoreMappingService
    {
        #region Fields

        private readonly IRepository<StoreMapping> _storeMappingRepository;

        #endregion

        #region Ctor

        public StoreMappingService(IRepository<StoreMapping> storeMappingRepository)
        {
            _storeMappingRepository = storeMappingRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported
        {
            ArgumentNullException.ThrowIfNull(entity);

            var entityName = entity.GetType().Name;

            return _storeMappingRepository.Table.Where(sm => sm.EntityId == entity.Id && sm.EntityName == entityName).ToList();
        }

        public virtual async Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
        {
            ArgumentNullException.ThrowIfNull(entity);

            if (storeId == 0)
                throw new ArgumentOutOfRangeException(nameof(storeId));

            await _storeMappingRepository.InsertAsync(new StoreMapping { EntityId = entity.Id, EntityName = entity.GetType().Name, StoreId = storeId });
        }

        public virtual async Task DeleteStoreMappingAsync(StoreMapping storeMapping)
        {
            await _storeMappingRepository.DeleteAsync(storeMapping);
        }

        #endregion
    }
}
