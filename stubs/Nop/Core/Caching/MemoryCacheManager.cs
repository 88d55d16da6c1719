// Stand-in for nopCommerce 4.60 (Nop.Core): static cache manager, kept in memory.
using System.Collections.Concurrent;

namespace Nop.Core.Caching
{
    /// <summary>
    /// Represents a thread-safe in-memory cache manager
    /// </summary>
    public partial class MemoryCacheManager : IStaticCacheManager
    {
        #region Fields

        private readonly ConcurrentDictionary<string, (CacheKey Key, object Value, DateTime ExpiresUtc)> _entries = new();

        #endregion

        #region Utilities

        /// <summary>
        /// Prepare a key parameter: entities by their identifiers, dates in the invariant format
        /// </summary>
        protected virtual object CreateCacheKeyParameters(object parameter)
        {
            return parameter switch
            {
                null => "null",
                BaseEntity entity => entity.Id,
                DateTime dateTime => dateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                IEnumerable<BaseEntity> entities => string.Join(',', entities.Select(entity => entity.Id)),
                _ => parameter
            };
        }

        /// <summary>
        /// Try to get a not expired cached value
        /// </summary>
        protected virtual bool TryGet(CacheKey key, out object value)
        {
            value = null;
            if (!_entries.TryGetValue(key.Key, out var entry))
                return false;

            if (entry.ExpiresUtc <= DateTime.UtcNow)
            {
                _entries.TryRemove(key.Key, out _);
                return false;
            }

            value = entry.Value;
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get a cached item. If it's not in the cache yet, then load and cache it
        /// </summary>
        public virtual async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
        {
            if (key.CacheTime <= 0)
                return await acquire();

            if (TryGet(key, out var value))
                return (T)value;

            var result = await acquire();
            if (result != null)
                await SetAsync(key, result);

            return result;
        }

        /// <summary>
        /// Get a cached item. If it's not in the cache yet, then load and cache it
        /// </summary>
        public virtual Task<T> GetAsync<T>(CacheKey key, Func<T> acquire)
        {
            return GetAsync(key, () => Task.FromResult(acquire()));
        }

        /// <summary>
        /// Remove the value with the specified key from the cache
        /// </summary>
        public virtual Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
        {
            _entries.TryRemove(cacheKey.Create(CreateCacheKeyParameters, cacheKeyParameters).Key, out _);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Add the specified key and object to the cache
        /// </summary>
        public virtual Task SetAsync(CacheKey key, object data)
        {
            if (data != null && key.CacheTime > 0)
                _entries[key.Key] = (key, data, DateTime.UtcNow.AddMinutes(key.CacheTime));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Remove items whose key or one of whose prefixes starts with the prefix
        /// </summary>
        public virtual Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
        {
            if (prefixParameters?.Any() == true)
                prefix = string.Format(prefix, prefixParameters.Select(CreateCacheKeyParameters).ToArray());

            foreach (var entry in _entries.Where(entry => entry.Key.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)
                || entry.Value.Key.Prefixes.Any(p => p.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))))
                _entries.TryRemove(entry.Key, out _);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Clear all cache data
        /// </summary>
        public virtual Task ClearAsync()
        {
            _entries.Clear();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Create a copy of cache key using the default cache time and fills it by passed parameters
        /// </summary>
        public virtual CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters)
        {
            return cacheKey.Create(CreateCacheKeyParameters, cacheKeyParameters);
        }

        /// <summary>
        /// Dispose cache manager
        /// </summary>
        public void Dispose()
        {
            _entries.Clear();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
