// Stand-in for nopCommerce 4.60 (Nop.Services): localization service contract (members the plug-in and the stand-in call).
using Nop.Core.Domain.Security;

namespace Nop.Services.Localization
{
    /// <summary>
    /// Localization manager: locale string resources (table LocaleStringResource)
    /// </summary>
    public partial interface ILocalizationService
    {
        /// <summary>Gets a resource string for the working language (see the other overload for a missing key)</summary>
        Task<string> GetResourceAsync(string resourceKey);

        /// <summary>
        /// Gets a resource string (key case-insensitive). When it is missing: logs a warning if logIfNotFound, then returns
        /// defaultValue if not empty, else "" if returnEmptyIfNotFound, else the lower-cased key (as nop does)
        /// </summary>
        Task<string> GetResourceAsync(string resourceKey, int languageId,
            bool logIfNotFound = true, string defaultValue = "", bool returnEmptyIfNotFound = false);

        /// <summary>Adds the resources (name -> value) to every language (or to one), updating those that exist</summary>
        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);

        /// <summary>Deletes the resources of the names (case-insensitive), in every language or in one</summary>
        Task DeleteLocaleResourcesAsync(IList<string> resourceNames, int? languageId = null);

        /// <summary>Deletes the resources whose name starts with the prefix (case-insensitive), in every language or in one</summary>
        Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null);

        /// <summary>
        /// Gets the text of an enum value: resource "Enums.{enum type full name}.{value}", else the value name split
        /// into words ("ProductAttributeValue" -> "Product attribute value", "DownloadURL" -> "Download URL")
        /// </summary>
        Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct;

        /// <summary>Saves the name of a permission as resource "Permission.{SystemName}" in every language</summary>
        Task SaveLocalizedPermissionNameAsync(PermissionRecord permissionRecord);

        /// <summary>Deletes the resource "Permission.{SystemName}" in every language</summary>
        Task DeleteLocalizedPermissionNameAsync(PermissionRecord permissionRecord);
    }
}
