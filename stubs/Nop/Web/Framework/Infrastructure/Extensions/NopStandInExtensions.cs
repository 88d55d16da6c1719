// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): joins the stand-in services and the plug-in assemblies into the host's container.
using System.Reflection;
using System.Text.Json;
using AutoMapper;
using FluentValidation;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.Mapper;
using Nop.Services;
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Services.Plugins;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Web.Framework.Infrastructure.Extensions
{
    /// <summary>
    /// Represents extensions that set the stand-in up the way nopCommerce starts: its services, then each plug-in assembly
    /// </summary>
    public static class NopStandInExtensions
    {
        #region Fields

        private const string PLUGIN_DESCRIPTION_FILE_NAME = "plugin.json";

        #endregion

        #region Utilities

        /// <summary>
        /// Gets the concrete classes of the assembly assignable to the passed type
        /// </summary>
        /// <param name="assembly">Assembly</param>
        /// <param name="assignTypeFrom">Type (an open generic type is matched by its closed forms)</param>
        /// <returns>Types</returns>
        private static IList<Type> FindClassesOfType(Assembly assembly, Type assignTypeFrom)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(type => type != null).ToArray();
            }

            return types.Where(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters)
                .Where(type => assignTypeFrom.IsGenericTypeDefinition
                    ? GetClosedTypes(type, assignTypeFrom).Any()
                    : assignTypeFrom.IsAssignableFrom(type))
                .ToList();
        }

        /// <summary>
        /// Gets the closed forms of an open generic interface or base class that the type implements or derives from
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="openGenericType">Open generic type</param>
        /// <returns>Closed types</returns>
        private static IEnumerable<Type> GetClosedTypes(Type type, Type openGenericType)
        {
            var candidates = openGenericType.IsInterface ? type.GetInterfaces().AsEnumerable() : GetBaseTypes(type);

            return candidates.Where(candidate => candidate.IsGenericType && candidate.GetGenericTypeDefinition() == openGenericType);
        }

        /// <summary>
        /// Gets the type and its base types
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Types</returns>
        private static IEnumerable<Type> GetBaseTypes(Type type)
        {
            for (var current = type; current != null; current = current.BaseType)
                yield return current;
        }

        /// <summary>
        /// Creates the plug-in descriptor from the plugin.json next to the assembly (or in a folder above it);
        /// without one, the assembly name is both the system and the friendly name
        /// </summary>
        /// <param name="assembly">Plug-in assembly</param>
        /// <param name="pluginType">Plug-in class</param>
        /// <returns>Plug-in descriptor</returns>
        private static PluginDescriptor CreatePluginDescriptor(Assembly assembly, Type pluginType)
        {
            var descriptor = new PluginDescriptor
            {
                SystemName = assembly.GetName().Name,
                FriendlyName = assembly.GetName().Name,
                PluginType = pluginType
            };

            var directory = string.IsNullOrEmpty(assembly.Location) ? null : new DirectoryInfo(Path.GetDirectoryName(assembly.Location));
            for (; directory != null; directory = directory.Parent)
            {
                var filePath = Path.Combine(directory.FullName, PLUGIN_DESCRIPTION_FILE_NAME);
                if (!File.Exists(filePath))
                    continue;

                using var document = JsonDocument.Parse(File.ReadAllText(filePath));
                string read(string name) => document.RootElement.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String
                    ? value.GetString()
                    : null;

                descriptor.SystemName = read(nameof(PluginDescriptor.SystemName)) ?? descriptor.SystemName;
                descriptor.FriendlyName = read(nameof(PluginDescriptor.FriendlyName)) ?? descriptor.FriendlyName;
                descriptor.Group = read(nameof(PluginDescriptor.Group));
                descriptor.Version = read(nameof(PluginDescriptor.Version));
                break;
            }

            return descriptor;
        }

        /// <summary>
        /// Gets the plug-ins info registered as an instance (so descriptors can be added before the container is built)
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <returns>Plug-ins info</returns>
        private static IPluginsInfo GetPluginsInfo(IServiceCollection services)
        {
            if (services.LastOrDefault(service => service.ServiceType == typeof(IPluginsInfo))?.ImplementationInstance is IPluginsInfo pluginsInfo)
                return pluginsInfo;

            pluginsInfo = new PluginsInfo();
            services.Replace(ServiceDescriptor.Singleton(pluginsInfo));

            return pluginsInfo;
        }

        /// <summary>
        /// Joins a plug-in assembly as nopCommerce does: startups, event consumers, validators, settings, plug-in classes, route providers
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="configuration">Configuration of the application</param>
        /// <param name="assembly">Plug-in assembly</param>
        private static void AddPluginAssembly(IServiceCollection services, IConfiguration configuration, Assembly assembly)
        {
            //run the startups
            var startups = FindClassesOfType(assembly, typeof(INopStartup))
                .Select(type => (INopStartup)Activator.CreateInstance(type))
                .OrderBy(startup => startup.Order);
            foreach (var startup in startups)
            {
                startup.ConfigureServices(services, configuration);

                //kept for the host, which calls Configure(IApplicationBuilder) on them
                services.AddSingleton(startup);
            }

            //event consumers
            foreach (var consumerType in FindClassesOfType(assembly, typeof(IConsumer<>)))
                foreach (var consumerInterface in GetClosedTypes(consumerType, typeof(IConsumer<>)))
                    services.AddScoped(consumerInterface, consumerType);

            //FluentValidation validators
            foreach (var validatorType in FindClassesOfType(assembly, typeof(AbstractValidator<>)))
                foreach (var validatedType in GetClosedTypes(validatorType, typeof(AbstractValidator<>)).Select(type => type.GetGenericArguments()[0]))
                    services.AddScoped(typeof(IValidator<>).MakeGenericType(validatedType), validatorType);

            //settings, loaded through the setting service
            foreach (var settingsType in FindClassesOfType(assembly, typeof(ISettings)))
                services.AddScoped(settingsType, serviceProvider =>
                    serviceProvider.GetRequiredService<ISettingService>().LoadSettingAsync(settingsType).Result);

            //route providers
            foreach (var routeProviderType in FindClassesOfType(assembly, typeof(IRouteProvider)))
                services.AddSingleton(typeof(IRouteProvider), routeProviderType);

            //plug-in classes and their descriptor
            var pluginTypes = FindClassesOfType(assembly, typeof(IPlugin));
            if (!pluginTypes.Any())
                return;

            var descriptor = CreatePluginDescriptor(assembly, pluginTypes[0]);
            GetPluginsInfo(services).PluginDescriptors.Add(descriptor);

            foreach (var pluginType in pluginTypes)
                services.AddScoped(pluginType, serviceProvider =>
                {
                    var plugin = (IPlugin)ActivatorUtilities.CreateInstance(serviceProvider, pluginType);
                    plugin.PluginDescriptor = descriptor;

                    return plugin;
                });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the stand-in services (core, services, admin web pieces) and joins the plug-in assemblies
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="configuration">Configuration of the application</param>
        /// <param name="webRootPath">Web root path (root of INopFileProvider)</param>
        /// <param name="pluginAssemblies">Plug-in assemblies</param>
        /// <returns>Collection of service descriptors</returns>
        public static IServiceCollection AddNopStandIn(this IServiceCollection services, IConfiguration configuration, string webRootPath, params Assembly[] pluginAssemblies)
        {
            services.AddNopCore(webRootPath);
            services.AddNopServices();

            //web pieces
            services.AddScoped<IBaseAdminModelFactory, BaseAdminModelFactory>();
#pragma warning disable ASPDEPR006 //IActionContextAccessor is obsolete in ASP.NET Core 10, nopCommerce 4.60 (and the plug-in) use it
            services.TryAddSingleton<IActionContextAccessor, ActionContextAccessor>();
#pragma warning restore ASPDEPR006
            services.TryAddSingleton<IUrlHelperFactory, UrlHelperFactory>();

            //plug-ins
            foreach (var assembly in pluginAssemblies.Distinct())
                AddPluginAssembly(services, configuration, assembly);

            //one AutoMapper configuration from the ordered profiles of all plug-ins
            var mapperProfiles = pluginAssemblies.Distinct()
                .SelectMany(assembly => FindClassesOfType(assembly, typeof(IOrderedMapperProfile)))
                .Select(type => (IOrderedMapperProfile)Activator.CreateInstance(type))
                .OrderBy(profile => profile.Order)
                .ToList();
            AutoMapperConfiguration.Init(new MapperConfiguration(cfg =>
            {
                foreach (var profile in mapperProfiles)
                    cfg.AddProfile(profile.GetType());
            }));

            return services;
        }

        /// <summary>
        /// Points the engine (EngineContext.Current) at the built service provider
        /// </summary>
        /// <param name="provider">Service provider of the application</param>
        /// <returns>Service provider</returns>
        public static IServiceProvider UseNopEngine(this IServiceProvider provider)
        {
            if (EngineContext.Current is not NopEngine engine)
            {
                engine = new NopEngine();
                EngineContext.Replace(engine);
            }

            engine.ServiceProvider = provider;

            return provider;
        }

        #endregion
    }
}
