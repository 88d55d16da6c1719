// Stand-in for nopCommerce 4.60's web host (Nop.Web): builds and starts the site, seeds it and installs the plug-in.
using System;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation.AspNetCore;
using MelveVo.Plugin.Feed.ImportManager;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Nop.Core.Infrastructure;
using Nop.Services.Installation;
using Nop.Services.Plugins;
using Nop.Web.Framework.Infrastructure.Extensions;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Infrastructure;

namespace Nop.Web
{
    /// <summary>
    /// Starts the stand-in site (used by Program and in-process by the tests)
    /// </summary>
    public static class NopWebHost
    {
        #region Utilities

        /// <summary>
        /// Seeds the required data with the store URL the site listens on and installs the plug-ins
        /// (the data is kept in memory, so every start is a first start)
        /// </summary>
        /// <param name="app">Started application</param>
        private static async Task InstallAsync(WebApplication app)
        {
            var storeUrl = app.Urls.First().TrimEnd('/') + "/";

            using var scope = app.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IInstallationService>().InstallRequiredDataAsync(storeUrl);

            foreach (var descriptor in scope.ServiceProvider.GetRequiredService<IPluginsInfo>().PluginDescriptors.Where(descriptor => !descriptor.Installed))
            {
                await ((IPlugin)scope.ServiceProvider.GetRequiredService(descriptor.PluginType)).InstallAsync();
                descriptor.Installed = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds and starts the site on the --urls given, seeds it and installs the plug-in
        /// </summary>
        /// <param name="args">Command line arguments (--urls)</param>
        /// <param name="contentRootPath">Content root (root of INopFileProvider); the output folder when null</param>
        /// <returns>The started application (app.Urls holds the bound address)</returns>
        public static async Task<WebApplication> StartAsync(string[] args, string contentRootPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(NopWebHost).Assembly.GetName().Name,
                ContentRootPath = contentRootPath ?? AppContext.BaseDirectory
            });

            //as nopCommerce: services are resolved through the engine, also outside of a scope
            builder.Host.UseDefaultServiceProvider(options => options.ValidateScopes = false);

            //the stand-in services and the plug-in joined as nopCommerce does
            var pluginAssembly = typeof(ImportManagerPlugin).Assembly;
            builder.Services.AddNopStandIn(builder.Configuration, builder.Environment.ContentRootPath, pluginAssembly);
            builder.Services.AddControllersWithViews().AddApplicationPart(pluginAssembly);
            builder.Services.AddFluentValidationAutoValidation();
            builder.Services.AddSingleton<NotificationKeeper>();
            builder.Services.AddHostedService<ScheduleTaskHostedService>();

            var app = builder.Build();
            app.Services.UseNopEngine();

            //requests wait until the site is installed
            var installed = new TaskCompletionSource();
            app.Use(async (context, next) =>
            {
                await installed.Task;
                await next();
            });
            app.UseMiddleware<NotificationKeeper>();
            app.UseRouting();

            foreach (var startup in app.Services.GetServices<INopStartup>().OrderBy(startup => startup.Order))
                startup.Configure(app);

            //as nopCommerce's route publisher: the route providers by priority, then the default routes
            foreach (var routeProvider in app.Services.GetServices<IRouteProvider>().OrderByDescending(routeProvider => routeProvider.Priority))
                routeProvider.RegisterRoutes(app);
            app.MapControllerRoute("areaRoute", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
            app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

            await app.StartAsync();
            try
            {
                await InstallAsync(app);
                installed.SetResult();
            }
            catch (Exception exception)
            {
                installed.SetException(exception);
                await app.StopAsync();
                throw;
            }

            return app;
        }

        #endregion
    }
}
