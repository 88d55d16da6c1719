// Stand-in for nopCommerce 4.60 (Nop.Core): cache manager interface.
namespace Nop.Core.Caching
{
    /// <summary>
    /// Represents a manager for caching between HTTP requests (long term caching)
    /// </summary>
    public partial interface IStaticCacheManager : IDisposable
    {
        /// <summary>Get a cached item. If it's not in the cache yet, then load and cache it</summary>
        Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);

        /// <summary>Get a cached item. If it's not in the cache yet, then load and cache it</summary>
        Task<T> GetAsync<T>(CacheKey key, Func<T> acquire);

        /// <summary>Remove the value with the specified key from the cache</summary>
        Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters);

        /// <summary>Add the specified key and object to the cache</summary>
        Task SetAsync(CacheKey key, object data);

        /// <summary>Remove items by cache key prefix</summary>
        Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);

        /// <summary>Clear all cache data</summary>
        Task ClearAsync();

        /// <summary>Create a copy of cache key using the default cache time and fills it by passed parameters</summary>
        CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
    }
}
