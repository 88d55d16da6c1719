// Stand-in for nopCommerce 4.60 (Nop.Services): setting service contract (members the plug-in and the host call).
using Nop.Core.Configuration;

namespace Nop.Services.Configuration
{
    /// <summary>
    /// Setting service: ISettings classes kept property by property in the Setting table,
    /// as "{settings type name}.{property name}" lower-case keys with invariant-culture string values
    /// </summary>
    public partial interface ISettingService
    {
        /// <summary>Loads a settings object (store value, else the shared one of store 0, else the property's default)</summary>
        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();

        /// <summary>Loads a settings object of the type</summary>
        Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);

        /// <summary>Saves every readable and writable property of the settings object for the store</summary>
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();

        /// <summary>Deletes the settings of the type (every store)</summary>
        Task DeleteSettingAsync<T>() where T : ISettings, new();
    }
}
