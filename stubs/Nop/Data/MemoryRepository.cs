// Stand-in for nopCommerce 4.60 (Nop.Data): entity repository, kept in memory.
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Common;
using Nop.Core.Events;

namespace Nop.Data
{
    /// <summary>
    /// Represents a thread-safe in-memory entity repository; identifiers work like an identity column
    /// </summary>
    /// <typeparam name="TEntity">Entity type</typeparam>
    public partial class MemoryRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
    {
        #region Fields

        private readonly IEventPublisher _eventPublisher;
        private readonly IStaticCacheManager _staticCacheManager;
        /// <summary>
        /// Entities are kept and handed out by reference: InsertAsync stores the caller's own
        /// object, and GetQuery copies only the list, not the entities. A fetched entity that is
        /// changed therefore changes the stored data at once, even without UpdateAsync. In
        /// nopCommerce's database-backed repository, changes persist only when they are written.
        /// </summary>
        private readonly List<TEntity> _entities = new();
        private readonly object _lock = new();
        private int _lastId;

        #endregion

        #region Ctor

        /// <summary>Ctor</summary>
        public MemoryRepository(IEventPublisher eventPublisher, IStaticCacheManager staticCacheManager)
        {
            _eventPublisher = eventPublisher;
            _staticCacheManager = staticCacheManager;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Get a snapshot of the stored entities, without soft-deleted ones unless asked
        /// </summary>
        protected virtual IQueryable<TEntity> GetQuery(bool includeDeleted)
        {
            List<TEntity> snapshot;
            lock (_lock)
                snapshot = _entities.ToList();

            if (!includeDeleted && typeof(ISoftDeletedEntity).IsAssignableFrom(typeof(TEntity)))
                snapshot = snapshot.Where(entity => !((ISoftDeletedEntity)entity).Deleted).ToList();

            // The query runs over a copy of the list taken under the lock. Rows inserted, replaced
            // or removed after that moment don't show in it, unlike nopCommerce, whose Table
            // queries the database only when it is enumerated.
            return snapshot.AsQueryable();
        }

        /// <summary>
        /// Get the result through the cache when a cache key is given, else directly
        /// </summary>
        protected virtual Task<T> GetCachedAsync<T>(Func<IStaticCacheManager, CacheKey> getCacheKey, Func<T> acquire)
        {
            var cacheKey = getCacheKey?.Invoke(_staticCacheManager);

            return cacheKey == null ? Task.FromResult(acquire()) : _staticCacheManager.GetAsync(cacheKey, acquire);
        }

        /// <summary>
        /// Publish an entity event when asked
        /// </summary>
        protected virtual async Task PublishAsync<TEvent>(bool publishEvent, IEnumerable<TEntity> entities, Func<TEntity, TEvent> createEvent)
        {
            if (!publishEvent)
                return;

            foreach (var entity in entities)
                await _eventPublisher.PublishAsync(createEvent(entity));
        }

        #endregion

        #region Methods

        /// <summary>Get the entity entry</summary>
        public virtual Task<TEntity> GetByIdAsync(int? id, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
        {
            if (!id.HasValue || id == 0)
                return Task.FromResult<TEntity>(null);

            return GetCachedAsync(getCacheKey, () => GetQuery(includeDeleted).FirstOrDefault(entity => entity.Id == id));
        }

        /// <summary>Get entity entries by identifiers (in the order of the identifiers)</summary>
        public virtual Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
        {
            if (ids?.Any() != true)
                return Task.FromResult<IList<TEntity>>(new List<TEntity>());

            return GetCachedAsync<IList<TEntity>>(getCacheKey, () =>
            {
                var byId = GetQuery(includeDeleted).Where(entity => ids.Contains(entity.Id)).ToDictionary(entity => entity.Id);
                return ids.Where(byId.ContainsKey).Select(id => byId[id]).ToList();
            });
        }

        /// <summary>Get all entity entries</summary>
        public virtual Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null,
            Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
        {
            return GetCachedAsync<IList<TEntity>>(getCacheKey, () =>
            {
                var query = GetQuery(includeDeleted);
                return (func != null ? func(query) : query).ToList();
            });
        }

        /// <summary>Get paged list of all entity entries</summary>
        public virtual Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true)
        {
            var query = GetQuery(includeDeleted);
            query = func != null ? func(query) : query;

            IPagedList<TEntity> result = getOnlyTotalCount
                ? new PagedList<TEntity>(new List<TEntity>(), pageIndex, pageSize, query.Count())
                : new PagedList<TEntity>(query.ToList(), pageIndex, pageSize);

            return Task.FromResult(result);
        }

        /// <summary>Insert the entity entry</summary>
        public virtual Task InsertAsync(TEntity entity, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entity);

            return InsertAsync(new List<TEntity> { entity }, publishEvent);
        }

        /// <summary>Insert entity entries</summary>
        public virtual async Task InsertAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entities);

            lock (_lock)
            {
                foreach (var entity in entities)
                {
                    entity.Id = ++_lastId;
                    _entities.Add(entity);
                }
            }

            await PublishAsync(publishEvent, entities, entity => new EntityInsertedEvent<TEntity>(entity));
        }

        /// <summary>Update the entity entry</summary>
        public virtual Task UpdateAsync(TEntity entity, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entity);

            return UpdateAsync(new List<TEntity> { entity }, publishEvent);
        }

        /// <summary>Update entity entries (the stored entry with the same identifier is replaced)</summary>
        public virtual async Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entities);

            lock (_lock)
            {
                foreach (var entity in entities)
                {
                    var index = _entities.FindIndex(stored => stored.Id == entity.Id);
                    if (index >= 0)
                        _entities[index] = entity;
                }
            }

            await PublishAsync(publishEvent, entities, entity => new EntityUpdatedEvent<TEntity>(entity));
        }

        /// <summary>Delete the entity entry</summary>
        public virtual Task DeleteAsync(TEntity entity, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entity);

            return DeleteAsync(new List<TEntity> { entity }, publishEvent);
        }

        /// <summary>Delete entity entries (ISoftDeletedEntity entities are marked as deleted)</summary>
        public virtual async Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entities);

            if (entities.OfType<ISoftDeletedEntity>().Any())
            {
                foreach (var entity in entities.OfType<ISoftDeletedEntity>())
                    entity.Deleted = true;

                await UpdateAsync(entities, false);
            }
            else
            {
                var ids = entities.Select(entity => entity.Id).ToHashSet();
                lock (_lock)
                    _entities.RemoveAll(entity => ids.Contains(entity.Id));
            }

            await PublishAsync(publishEvent, entities, entity => new EntityDeletedEvent<TEntity>(entity));
        }

        /// <summary>Truncates the table</summary>
        public virtual Task TruncateAsync(bool resetIdentity = false)
        {
            lock (_lock)
            {
                _entities.Clear();
                if (resetIdentity)
                    _lastId = 0;
            }

            return Task.CompletedTask;
        }

        #endregion

        #region Properties

        /// <summary>Gets a table (a snapshot of the stored entities)</summary>
        public virtual IQueryable<TEntity> Table => GetQuery(true);

        #endregion
    }
}
