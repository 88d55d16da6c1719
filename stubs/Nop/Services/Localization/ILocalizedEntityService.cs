// Stand-in for nopCommerce 4.60 (Nop.Services): localized entity service contract (members the plug-in calls).
using System.Linq.Expressions;
using Nop.Core;
using Nop.Core.Domain.Localization;

namespace Nop.Services.Localization
{
    /// <summary>
    /// Localized entity service: localized property values (table LocalizedProperty)
    /// </summary>
    public partial interface ILocalizedEntityService
    {
        /// <summary>
        /// Saves (inserts, updates or, for an empty value, deletes) the localized value of an entity property;
        /// key group = entity type name, key = property name
        /// </summary>
        Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity;
    }
}
