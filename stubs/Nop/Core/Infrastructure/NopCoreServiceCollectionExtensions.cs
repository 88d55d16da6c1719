// Stand-in for nopCommerce 4.60 (Nop.Core): registration of the core services, kept in memory.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Caching;
using Nop.Core.Events;
using Nop.Core.Http;
using Nop.Data;
using Nop.Data.DataProviders;

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Represents extensions of IServiceCollection to add the core services
    /// </summary>
    public static class NopCoreServiceCollectionExtensions
    {
        /// <summary>
        /// Add the file provider, engine, event publisher, cache, in-memory repositories, data provider,
        /// HTTP context accessor and the default HTTP client
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="webRootPath">Physical path of the web root</param>
        public static IServiceCollection AddNopCore(this IServiceCollection services, string webRootPath)
        {
            var fileProvider = new NopFileProvider(webRootPath);
            services.AddSingleton<INopFileProvider>(fileProvider);
            services.AddHttpContextAccessor();
            services.AddSingleton<IEventPublisher, EventPublisher>();
            services.AddSingleton<IStaticCacheManager, MemoryCacheManager>();
            services.AddSingleton(typeof(IRepository<>), typeof(MemoryRepository<>));
            services.AddSingleton<INopDataProvider, NopDataProvider>();
            services.AddHttpClient(NopHttpDefaults.DefaultHttpClient);

            //the engine gets its service provider once the container is built (UseNopEngine)
            EngineContext.Replace(new NopEngine());

            return services;
        }
    }
}
