using Nop.Core.Caching;

namespace MelveVo.Plugin.Feed.ImportManager.Infrastructure.Cache
{
    /// <summary>
    /// Holds the plug-in's cache keys; ImportTemplateCacheEventConsumer and ImportColumnCacheEventConsumer
    /// clear them by the "MelveVo.ImportManager." prefix
    /// </summary>
    public static class ModelCacheEventConsumer
    {
        /// <summary>
        /// Gets the key for caching the scheduled import templates
        /// </summary>
        public static CacheKey ImportManagerAll_CacheKey => new("MelveVo.ImportManager.all", "MelveVo.ImportManager.");
    }
}
