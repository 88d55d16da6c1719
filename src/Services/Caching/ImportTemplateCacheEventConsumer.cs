using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Services.Caching;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Services.Caching
{
    /// <summary>
    /// Represents an ImportTemplate map entity event consumer
    /// </summary>
    public class ImportTemplateCacheEventConsumer : CacheEventConsumer<ImportTemplate>
    {
        /// <summary>
        /// Clear cache asynchronously
        /// </summary>
        /// <param name="entity">Entity</param>
        protected override async Task ClearCacheAsync(ImportTemplate entity)
        {
            // Any import template change drops every cached entry under the plugin prefix, not
            // just entries tied to this template.
            await RemoveByPrefixAsync("MelveVo.ImportManager.");
        }
    }
}
