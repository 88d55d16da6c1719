using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Factories;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Feed.ImportManager.Infrastructure
{
    /// <summary>
    /// Registers the plug-in's services
    /// </summary>
    public class NopStartup : INopStartup
    {
        /// <summary>
        /// Add and configure any of the middleware
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="configuration">Configuration of the application</param>
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // Scoped: one instance per request scope.
            services.AddScoped<IImportManagerService, ImportManagerService>();
            services.AddScoped<IImportManagerFactory, ImportManagerFactory>();
            services.AddScoped<IImportManagerAttributeParser, ImportManagerAttributeParser>();

            //keeps the state of the running templates
            services.AddSingleton<IImportManagerThread, ImportManagerThread>();

            // Transient, because each processor instance keeps the warnings and counters of its
            // own run.
            services.AddTransient<IImportManagerProcessingCSV, ImportManagerProcessingCSV>();
            services.AddTransient<IImportManagerProcessingXLSX, ImportManagerProcessingXLSX>();
            services.AddTransient<IImportManagerProcessingXML, ImportManagerProcessingXML>();

            //the import services keep per-run state
            services.AddTransient<IImportProductService, ImportProductService>();
            // Also resolves to ImportProductService, but each resolve is a separate transient
            // instance. State set through IImportProductService is not seen here.
            services.AddTransient<IImportEntityService, ImportProductService>();
            services.AddTransient<IImportManufacturerService, ImportManufacturerService>();
            services.AddTransient<IImportProductAttributeService, ImportProductAttributeService>();
            services.AddTransient<IImportSpecificationService, ImportSpecificationService>();
            services.AddTransient<IImportCategoryService, ImportCategoryService>();
            services.AddScoped<ImportLocalizedEntityService>();

            // Typed client: TaskHttpClient gets its HttpClient from the client factory.
            services.AddHttpClient<TaskHttpClient>();
        }

        /// <summary>
        /// Configure the using of added middleware
        /// </summary>
        /// <param name="application">Builder for configuring an application's request pipeline</param>
        public void Configure(IApplicationBuilder application)
        {
        }

        /// <summary>
        /// Gets order of this startup configuration implementation
        /// </summary>
        public int Order => 3000;
    }
}
