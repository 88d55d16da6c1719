/*
 * Writes and reads localized property values for any entity by working directly on the
 * LocalizedProperty repository table. A row is identified by four fields: entity id, key group
 * (the entity's runtime type name), language id and locale key. SaveLocalizedValueImportAsync
 * finds the existing row by those fields and then deletes, updates or inserts it through the
 * inherited LocalizedEntityService methods. ReadLocalizedValueAsync runs the same four-field
 * lookup and hands back the stored text.
 */
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Services.Localization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Services
{
    /// <summary>
    /// Derives from LocalizedEntityService so the inherited insert, update and delete methods can
    /// be reused; the constructor passes the same three dependencies to the base and also keeps
    /// them in fields for the queries here.
    /// </summary>
    public class ImportLocalizedEntityService : LocalizedEntityService
    {
        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly LocalizationSettings _localizationSettings;

        public ImportLocalizedEntityService(IRepository<LocalizedProperty> localizedPropertyRepository, IStaticCacheManager staticCacheManager, LocalizationSettings localizationSettings):base(localizedPropertyRepository, staticCacheManager, localizationSettings)
        {
            _localizedPropertyRepository = localizedPropertyRepository;
            _staticCacheManager = staticCacheManager;
            _localizationSettings = localizationSettings;
        }

        /// <summary>
        /// Save localized value for the specified entity
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <typeparam name="TPropType">Property type</typeparam>
        /// <param name="entity">Entity</param>
        /// <param name="localeKey">Locale key</param>
        /// <param name="localeValue">Locale value</param>
        /// <param name="languageId">Language ID</param>
        public virtual async Task SaveLocalizedValueImportAsync<T, TPropType>(T entity,
            string localeKey,
            TPropType localeValue,
            int languageId) where T : BaseEntity
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Only zero is rejected; negative or unknown language ids go on to the lookup and,
            // with a non-blank value, get a row.
            if (languageId == 0)
                throw new ArgumentOutOfRangeException(nameof(languageId), "Language ID should not be 0");

            // The key group is the runtime class name, e.g. an entity whose class is Product gives
            // "Product", so readers must pass that same name as localeKeyGroup.
            var localeKeyGroup = entity.GetType().Name;

            // Ordering by Id means that if duplicate rows exist for the same four keys, the one
            // with the lowest Id is the one updated or deleted.
            var props = _localizedPropertyRepository.Table.OrderBy(localizedProperty => localizedProperty.Id);
            //if had key will update,if don't,will insert new
            var prop = await props.FirstOrDefaultAsync(localizedProperty =>
                localizedProperty.EntityId == entity.Id &&
                localizedProperty.LocaleKeyGroup == localeKeyGroup &&
                localizedProperty.LanguageId == languageId &&
                localizedProperty.LocaleKey == localeKey);

            // The value of any type is turned into a string first, and an empty or whitespace-only
            // result is treated as "no translation".
            var localeValueStr = CommonHelper.To<string>(localeValue);

            if (prop is not null)
            {
                // An existing row with a blank new value is removed, so clearing a field in an
                // import deletes the stored translation instead of saving an empty string.
                if (string.IsNullOrWhiteSpace(localeValueStr))
                {
                    //delete
                    await DeleteLocalizedPropertyAsync(prop);
                }
                else
                {
                    //update
                    prop.LocaleValue = localeValueStr;
                    await UpdateLocalizedPropertyAsync(prop);
                }
            }
            else
            {
                // With no existing row and a blank value, nothing is written.
                if (string.IsNullOrWhiteSpace(localeValueStr))
                    return;

                //insert
                prop = new LocalizedProperty
                {
                    EntityId = entity.Id,
                    LanguageId = languageId,
                    LocaleKey = localeKey,
                    LocaleKeyGroup = localeKeyGroup,
                    LocaleValue = localeValueStr
                };

                await InsertLocalizedPropertyAsync(prop);
            }
        }

        /// <summary>
        /// Read a localized value
        /// </summary>
        /// <param name="languageId">Language ID</param>
        /// <param name="entityId">Entity ID</param>
        /// <param name="localeKeyGroup">Locale key group</param>
        /// <param name="localeKey">Locale key</param>
        /// <returns>Found localized value or an empty string</returns>
        public virtual async Task<string> ReadLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey)
        {
            // No ordering is applied here, so with duplicate rows any one may be returned; no
            // match gives null, which is turned into an empty string.
            return await _localizedPropertyRepository.Table.Where(localizedProperty => localizedProperty.LanguageId == languageId &&
                           localizedProperty.EntityId == entityId &&
                           localizedProperty.LocaleKeyGroup == localeKeyGroup &&
                           localizedProperty.LocaleKey == localeKey).Select(localizedProperty => localizedProperty.LocaleValue)
                .FirstOrDefaultAsync() ?? string.Empty;
        }

    }
}
