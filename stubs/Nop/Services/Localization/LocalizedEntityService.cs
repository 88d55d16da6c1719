// Stand-in for nopCommerce 4.60 (Nop.Services): localized entity service over the in-memory LocalizedProperty table.
using System.Linq.Expressions;
using System.Reflection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Services.Localization
{
    /// <summary>
    /// Localized entity service (the plug-in subclasses it: ImportLocalizedEntityService)
    /// </summary>
    public partial class LocalizedEntityService : ILocalizedEntityService
    {
        #region Fields

        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly LocalizationSettings _localizationSettings;

        #endregion

        #region Ctor

        public LocalizedEntityService(IRepository<LocalizedProperty> localizedPropertyRepository,
            IStaticCacheManager staticCacheManager,
            LocalizationSettings localizationSettings)
        {
            _localizedPropertyRepository = localizedPropertyRepository;
            _staticCacheManager = staticCacheManager;
            _localizationSettings = localizationSettings;
        }

        #endregion

        #region Utilities

        /// <summary>Deletes a localized property</summary>
        protected virtual async Task DeleteLocalizedPropertyAsync(LocalizedProperty localizedProperty)
        {
            await _localizedPropertyRepository.DeleteAsync(localizedProperty);
        }

        /// <summary>Inserts a localized property</summary>
        protected virtual async Task InsertLocalizedPropertyAsync(LocalizedProperty localizedProperty)
        {
            await _localizedPropertyRepository.InsertAsync(localizedProperty);
        }

        /// <summary>Updates the localized property</summary>
        protected virtual async Task UpdateLocalizedPropertyAsync(LocalizedProperty localizedProperty)
        {
            await _localizedPropertyRepository.UpdateAsync(localizedProperty);
        }

        #endregion

        #region Methods

        public virtual async Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity
        {
            ArgumentNullException.ThrowIfNull(entity);

            if (languageId == 0)
                throw new ArgumentOutOfRangeException(nameof(languageId), "Language ID should not be 0");

            if (keySelector.Body is not MemberExpression member || member.Member is not PropertyInfo propInfo)
                throw new ArgumentException($"Expression '{keySelector}' does not refer to a property.");

            var localeKeyGroup = entity.GetType().Name;
            var localeKey = propInfo.Name;

            // Looks the property up in the table directly, leaving the cache manager and settings
            // unused, while nopCommerce reads localized properties through its cache.
            var prop = _localizedPropertyRepository.Table.OrderBy(lp => lp.Id).FirstOrDefault(lp => lp.EntityId == entity.Id
                && lp.LocaleKeyGroup == localeKeyGroup
                && lp.LanguageId == languageId
                && string.Equals(lp.LocaleKey, localeKey, StringComparison.InvariantCultureIgnoreCase));

            if (prop != null)
            {
                if (string.IsNullOrWhiteSpace(localeValue))
                    await DeleteLocalizedPropertyAsync(prop);
                else
                {
                    prop.LocaleValue = localeValue;
                    await UpdateLocalizedPropertyAsync(prop);
                }
            }
            else if (!string.IsNullOrWhiteSpace(localeValue))
                await InsertLocalizedPropertyAsync(new LocalizedProperty
                {
                    EntityId = entity.Id,
                    LanguageId = languageId,
                    LocaleKey = localeKey,
                    LocaleKeyGroup = localeKeyGroup,
                    LocaleValue = localeValue
                });
        }

        #endregion
    }
}
