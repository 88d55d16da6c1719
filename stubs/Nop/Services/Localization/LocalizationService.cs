// Stand-in for nopCommerce 4.60 (Nop.Services): localization service over the in-memory LocaleStringResource table.
using System.Text.RegularExpressions;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Logging;

namespace Nop.Services.Localization
{
    /// <summary>
    /// Localization manager
    /// </summary>
    public partial class LocalizationService : ILocalizationService
    {
        #region Fields

        private readonly ILanguageService _languageService;
        private readonly ILogger _logger;
        private readonly IRepository<LocaleStringResource> _lsrRepository;
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        public LocalizationService(ILanguageService languageService,
            ILogger logger,
            IRepository<LocaleStringResource> lsrRepository,
            IWorkContext workContext)
        {
            _languageService = languageService;
            _logger = logger;
            _lsrRepository = lsrRepository;
            _workContext = workContext;
        }

        #endregion

        #region Utilities

        /// <summary>Gets the resources of the names (case-insensitive) in every language or in one</summary>
        protected virtual IList<LocaleStringResource> GetLocaleStringResources(Func<string, bool> namePredicate, int? languageId)
        {
            return _lsrRepository.Table
                .Where(lsr => (!languageId.HasValue || lsr.LanguageId == languageId.Value) && lsr.ResourceName != null && namePredicate(lsr.ResourceName))
                .ToList();
        }

        /// <summary>Splits an enum value name into words: "ProductAttributeValue" -> "Product attribute value"</summary>
        protected virtual string SplitEnumName(string name)
        {
            var words = Regex.Split(name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])");

            // nopCommerce puts a space before every capital letter and keeps its case ("Product
            // Attribute Value"), while this stub lowercases the later words unless they are all
            // capitals ("Product attribute value").
            return string.Join(" ", words.Select((word, i) => i == 0 || word.All(char.IsUpper) ? word : word.ToLowerInvariant()));
        }

        #endregion

        #region Methods

        public virtual async Task<string> GetResourceAsync(string resourceKey)
        {
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();

            return workingLanguage == null ? string.Empty : await GetResourceAsync(resourceKey, workingLanguage.Id);
        }

        public virtual async Task<string> GetResourceAsync(string resourceKey, int languageId,
            bool logIfNotFound = true, string defaultValue = "", bool returnEmptyIfNotFound = false)
        {
            resourceKey = (resourceKey ?? string.Empty).Trim().ToLowerInvariant();

            // Queries the table on every call, while nopCommerce can load all resources at startup
            // and reads them through its cache.
            var result = GetLocaleStringResources(name => name.Equals(resourceKey, StringComparison.InvariantCultureIgnoreCase), languageId)
                .OrderBy(lsr => lsr.Id).FirstOrDefault()?.ResourceValue;
            if (!string.IsNullOrEmpty(result))
                return result;

            if (logIfNotFound)
                await _logger.WarningAsync($"Resource string ({resourceKey}) is not found. Language ID = {languageId}");

            if (!string.IsNullOrEmpty(defaultValue))
                return defaultValue;

            return returnEmptyIfNotFound ? string.Empty : resourceKey;
        }

        public virtual async Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
        {
            ArgumentNullException.ThrowIfNull(resources);

            var toInsert = new List<LocaleStringResource>();
            var toUpdate = new List<LocaleStringResource>();
            foreach (var language in (await _languageService.GetAllLanguagesAsync(true)).Where(l => !languageId.HasValue || l.Id == languageId.Value))
            {
                var existing = GetLocaleStringResources(_ => true, language.Id)
                    .GroupBy(lsr => lsr.ResourceName, StringComparer.InvariantCultureIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.InvariantCultureIgnoreCase);

                foreach (var (key, value) in resources)
                {
                    var name = key.Trim().ToLowerInvariant();
                    if (existing.TryGetValue(name, out var lsr))
                    {
                        if (lsr.ResourceValue != value)
                        {
                            lsr.ResourceValue = value;
                            toUpdate.Add(lsr);
                        }
                    }
                    else
                        toInsert.Add(existing[name] = new LocaleStringResource { LanguageId = language.Id, ResourceName = name, ResourceValue = value });
                }
            }

            await _lsrRepository.UpdateAsync(toUpdate, false);
            await _lsrRepository.InsertAsync(toInsert, false);
        }

        public virtual async Task DeleteLocaleResourcesAsync(IList<string> resourceNames, int? languageId = null)
        {
            ArgumentNullException.ThrowIfNull(resourceNames);

            var names = resourceNames.Select(name => name.Trim()).ToHashSet(StringComparer.InvariantCultureIgnoreCase);
            await _lsrRepository.DeleteAsync(GetLocaleStringResources(names.Contains, languageId), false);
        }

        public virtual async Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null)
        {
            await _lsrRepository.DeleteAsync(GetLocaleStringResources(name =>
                name.StartsWith(resourceNamePrefix ?? string.Empty, StringComparison.InvariantCultureIgnoreCase), languageId), false);
        }

        public virtual async Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct
        {
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException("T must be an enumerated type");

            var resourceName = $"Enums.{typeof(TEnum)}.{enumValue}";
            var result = await GetResourceAsync(resourceName, languageId ?? (await _workContext.GetWorkingLanguageAsync())?.Id ?? 0,
                false, string.Empty, true);

            return string.IsNullOrEmpty(result) ? SplitEnumName(enumValue.ToString()) : result;
        }

        public virtual async Task SaveLocalizedPermissionNameAsync(PermissionRecord permissionRecord)
        {
            ArgumentNullException.ThrowIfNull(permissionRecord);

            var resourceName = $"Permission.{permissionRecord.SystemName}";
            foreach (var language in await _languageService.GetAllLanguagesAsync(true))
            {
                var lsr = GetLocaleStringResources(name => name.Equals(resourceName, StringComparison.InvariantCultureIgnoreCase), language.Id).FirstOrDefault();
                if (lsr == null)
                    await _lsrRepository.InsertAsync(new LocaleStringResource
                    {
                        LanguageId = language.Id,
                        ResourceName = resourceName.ToLowerInvariant(),
                        ResourceValue = permissionRecord.Name
                    });
                else
                {
                    lsr.ResourceValue = permissionRecord.Name;
                    await _lsrRepository.UpdateAsync(lsr);
                }
            }
        }

        public virtual async Task DeleteLocalizedPermissionNameAsync(PermissionRecord permissionRecord)
        {
            ArgumentNullException.ThrowIfNull(permissionRecord);

            var resourceName = $"Permission.{permissionRecord.SystemName}";
            await _lsrRepository.DeleteAsync(GetLocaleStringResources(name =>
                name.Equals(resourceName, StringComparison.InvariantCultureIgnoreCase), null));
        }

        #endregion
    }
}
