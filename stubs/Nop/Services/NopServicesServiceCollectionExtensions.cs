// Stand-in for nopCommerce 4.60 (Nop.Services): registration of the services (scoped, as nopCommerce registers them).
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Discounts;
using Nop.Services.Helpers;
using Nop.Services.Installation;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Shipping.Date;
using Nop.Services.Stores;
using Nop.Services.Tax;
using Nop.Services.Vendors;
using Nop.Web.Framework;

namespace Nop.Services
{
    /// <summary>
    /// Represents extensions of IServiceCollection to add the services
    /// </summary>
    public static class NopServicesServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the services (scoped; the plug-in list IPluginsInfo is a singleton instance the host fills before the container is built), the work/store contexts, the web
        /// helper and LocalizationSettings (loaded through ISettingService)
        /// </summary>
        public static IServiceCollection AddNopServices(this IServiceCollection services)
        {
            //contexts
            services.AddScoped<IWorkContext, WebWorkContext>();
            services.AddScoped<IStoreContext, WebStoreContext>();
            services.AddScoped<IWebHelper, WebHelper>();

            //catalog
            services.AddScoped<ICategoryService, CategoryService>();
            services.AddScoped<IManufacturerService, ManufacturerService>();
            services.AddScoped<IProductAttributeParser, ProductAttributeParser>();
            services.AddScoped<IProductAttributeService, ProductAttributeService>();
            services.AddScoped<IProductService, ProductService>();
            services.AddScoped<IProductTagService, ProductTagService>();
            services.AddScoped<ISpecificationAttributeService, SpecificationAttributeService>();

            //configuration, customers, security
            services.AddScoped<ISettingService, SettingService>();
            services.AddScoped<ICustomerService, CustomerService>();
            services.AddScoped<IAclService, AclService>();
            services.AddScoped<IEncryptionService, EncryptionService>();
            services.AddScoped<IPermissionService, PermissionService>();

            //localization
            services.AddScoped<ILanguageService, LanguageService>();
            services.AddScoped<ILocalizationService, LocalizationService>();
            services.AddScoped<ILocalizedEntityService, LocalizedEntityService>();
            // Only LocalizationSettings is registered here, and it is loaded without a store id;
            // nopCommerce registers every settings class it finds in its assemblies and loads each
            // one for the current store.
            services.AddScoped(provider => provider.GetRequiredService<ISettingService>().LoadSettingAsync<LocalizationSettings>().GetAwaiter().GetResult());

            //media, SEO, stores
            services.AddScoped<IDownloadService, DownloadService>();
            services.AddScoped<IPictureService, PictureService>();
            services.AddScoped<IUrlRecordService, UrlRecordService>();
            services.AddScoped<IStoreMappingService, StoreMappingService>();
            services.AddScoped<IStoreService, StoreService>();

            //other catalog data
            services.AddScoped<IDateRangeService, DateRangeService>();
            services.AddScoped<IDiscountService, DiscountService>();
            services.AddScoped<ITaxCategoryService, TaxCategoryService>();
            services.AddScoped<IVendorService, VendorService>();

            //logging, messages, helpers
            services.AddScoped<ILogger, DefaultLogger>();
            services.AddScoped<ICustomerActivityService, CustomerActivityService>();
            services.AddScoped<INotificationService, NotificationService>();
            services.AddScoped<IDateTimeHelper, DateTimeHelper>();

            //plug-ins, tasks, installation
            services.AddSingleton<IPluginsInfo>(new PluginsInfo());
            services.AddScoped<IPluginService, PluginService>();
            services.AddScoped<IScheduleTaskService, ScheduleTaskService>();
            services.AddScoped<IInstallationService, InstallationService>();

            return services;
        }
    }
}
