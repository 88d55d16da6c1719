using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Feed.ImportManager.Logger
{
    /// <summary>
    /// Installs the plug-in's locale resources from Localization/defaultResources.en.xml shipped with the plug-in
    /// </summary>
    public static class InstallLocaleResources
    {
        #region Constants

        private const string RESOURCE_FILE = "Localization/defaultResources.en.xml";

        #endregion

        #region Utilities

        /// <summary>
        /// Reads the resources of the resource file (nopCommerce language pack format)
        /// </summary>
        /// <returns>Resource names and values</returns>
        private static IDictionary<string, string> LoadResources()
        {
            var folder = Path.GetDirectoryName(typeof(InstallLocaleResources).Assembly.Location);
            if (string.IsNullOrEmpty(folder))
                folder = AppContext.BaseDirectory;

            var document = XDocument.Load(Path.Combine(folder, RESOURCE_FILE));

            return document.Root
                .Elements("LocaleResource")
                .ToDictionary(resource => (string)resource.Attribute("Name"),
                    resource => (string)resource.Element("Value") ?? string.Empty,
                    StringComparer.InvariantCultureIgnoreCase);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the plug-in's locale resources (all languages)
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public static async Task InstallAsync()
        {
            await EngineContext.Current.Resolve<ILocalizationService>().AddOrUpdateLocaleResourceAsync(LoadResources());
        }

        /// <summary>
        /// Deletes the plug-in's locale resources
        /// </summary>
        /// <param name="prefix">Prefix given by the caller. The plug-in's keys do not share one prefix
        /// (Admin.MelveVo..., Enums.MelveVo..., Plugins.FenriNia...), so the keys listed in the resource file are deleted instead</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public static async Task UnInstallAsync(string prefix)
        {
            await EngineContext.Current.Resolve<ILocalizationService>().DeleteLocaleResourcesAsync(LoadResources().Keys.ToList());
        }

        /// <summary>
        /// Adds new and updates changed locale resources on upgrade
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public static async Task UpdateAsync()
        {
            await InstallAsync();
        }

        #endregion
    }
}
