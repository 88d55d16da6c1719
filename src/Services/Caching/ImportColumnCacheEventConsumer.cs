using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Services.Caching;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Services.Caching
{
    /// <summary>
    /// Represents an ImportColumn map entity event consumer
    /// </summary>
    public class ImportColumnCacheEventConsumer : CacheEventConsumer<ImportColumn>
    {
        /// <summary>
        /// Clear cache asynchronously
        /// </summary>
        /// <param name="entity">Entity</param>
        protected override async Task ClearCacheAsync(ImportColumn entity)
        {
            // Any import column change drops every cached entry under the plugin prefix, not just
            // entries tied to this column.
            await RemoveByPrefixAsync("MelveVo.ImportManager.");
        }
    }
}
