// Stand-in for nopCommerce 4.60 (Nop.Services): setting service over the in-memory Setting table.
using System.ComponentModel;
using System.Reflection;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Data;

namespace Nop.Services.Configuration
{
    /// <summary>
    /// Setting service
    /// </summary>
    public partial class SettingService : ISettingService
    {
        #region Fields

        private readonly IRepository<Setting> _settingRepository;

        #endregion

        #region Ctor

        public SettingService(IRepository<Setting> settingRepository)
        {
            _settingRepository = settingRepository;
        }

        #endregion

        #region Utilities

        /// <summary>Gets the properties that are kept as settings: readable, writable and convertible from a string</summary>
        protected virtual IEnumerable<PropertyInfo> GetSettingProperties(Type type)
        {
            return type.GetProperties().Where(prop => prop.CanRead && prop.CanWrite
                && TypeDescriptor.GetConverter(prop.PropertyType).CanConvertFrom(typeof(string)));
        }

        /// <summary>Gets the setting key of a property</summary>
        protected virtual string GetSettingKey(Type type, PropertyInfo prop)
        {
            return $"{type.Name}.{prop.Name}".Trim().ToLowerInvariant();
        }

        /// <summary>Gets the setting of a key in a store</summary>
        protected virtual Setting GetSetting(string key, int storeId)
        {
            return _settingRepository.Table.Where(s => s.StoreId == storeId && string.Equals(s.Name, key, StringComparison.InvariantCultureIgnoreCase))
                .OrderBy(s => s.Id).FirstOrDefault();
        }

        #endregion

        #region Methods

        public virtual async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new()
        {
            return (T)await LoadSettingAsync(typeof(T), storeId);
        }

        public virtual async Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
        {
            var settings = (ISettings)Activator.CreateInstance(type);

            foreach (var prop in GetSettingProperties(type))
            {
                var key = GetSettingKey(type, prop);
                var setting = GetSetting(key, storeId) ?? (storeId > 0 ? GetSetting(key, 0) : null);
                var converter = TypeDescriptor.GetConverter(prop.PropertyType);
                if (setting?.Value == null || !converter.IsValid(setting.Value))
                    continue;

                prop.SetValue(settings, converter.ConvertFromInvariantString(setting.Value));
            }

            return settings;
        }

        public virtual async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            ArgumentNullException.ThrowIfNull(settings);

            foreach (var prop in GetSettingProperties(typeof(T)))
            {
                var key = GetSettingKey(typeof(T), prop);
                var propValue = prop.GetValue(settings);
                var value = propValue == null ? string.Empty : TypeDescriptor.GetConverter(prop.PropertyType).ConvertToInvariantString(propValue);

                // Reads the Setting table directly on each call, while nopCommerce serves settings
                // from a cache that it clears after saving.
                var setting = GetSetting(key, storeId);
                if (setting == null)
                    await _settingRepository.InsertAsync(new Setting { Name = key, Value = value, StoreId = storeId });
                else if (setting.Value != value)
                {
                    setting.Value = value;
                    await _settingRepository.UpdateAsync(setting);
                }
            }
        }

        public virtual async Task DeleteSettingAsync<T>() where T : ISettings, new()
        {
            var keys = typeof(T).GetProperties().Select(prop => GetSettingKey(typeof(T), prop)).ToHashSet(StringComparer.InvariantCultureIgnoreCase);

            await _settingRepository.DeleteAsync(_settingRepository.Table.Where(s => s.Name != null && keys.Contains(s.Name)).ToList());
        }

        #endregion
    }
}
