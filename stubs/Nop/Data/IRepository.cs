// Stand-in for nopCommerce 4.60 (Nop.Data): entity repository interface.
using Nop.Core;
using Nop.Core.Caching;

namespace Nop.Data
{
    /// <summary>
    /// Represents an entity repository
    /// </summary>
    /// <typeparam name="TEntity">Entity type</typeparam>
    public partial interface IRepository<TEntity> where TEntity : BaseEntity
    {
        #region Methods

        /// <summary>Get the entity entry</summary>
        /// <param name="id">Entity entry identifier</param>
        /// <param name="getCacheKey">Function to get a cache key; pass null to don't cache</param>
        /// <param name="includeDeleted">Whether to include deleted items (applies only to ISoftDeletedEntity entities)</param>
        Task<TEntity> GetByIdAsync(int? id, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);

        /// <summary>Get entity entries by identifiers</summary>
        Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);

        /// <summary>Get all entity entries</summary>
        Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null,
            Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);

        /// <summary>Get paged list of all entity entries</summary>
        Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true);

        /// <summary>Insert the entity entry</summary>
        Task InsertAsync(TEntity entity, bool publishEvent = true);

        /// <summary>Insert entity entries</summary>
        Task InsertAsync(IList<TEntity> entities, bool publishEvent = true);

        /// <summary>Update the entity entry</summary>
        Task UpdateAsync(TEntity entity, bool publishEvent = true);

        /// <summary>Update entity entries</summary>
        Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true);

        /// <summary>Delete the entity entry (ISoftDeletedEntity entities are marked as deleted)</summary>
        Task DeleteAsync(TEntity entity, bool publishEvent = true);

        /// <summary>Delete entity entries</summary>
        Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true);

        /// <summary>Truncates database table</summary>
        /// <param name="resetIdentity">Performs reset identity column</param>
        Task TruncateAsync(bool resetIdentity = false);

        #endregion

        #region Properties

        /// <summary>Gets a table (a snapshot of the stored entities)</summary>
        IQueryable<TEntity> Table { get; }

        #endregion
    }
}
