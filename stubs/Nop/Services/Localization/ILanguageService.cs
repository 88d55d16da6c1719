// Stand-in for nopCommerce 4.60 (Nop.Services): language service contract (members the plug-in calls).
using Nop.Core.Domain.Localization;

namespace Nop.Services.Localization
{
    /// <summary>
    /// Language service
    /// </summary>
    public partial interface ILanguageService
    {
        /// <summary>Gets the languages (published ones unless showHidden), ordered by display order</summary>
        Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false);

        /// <summary>Gets a language</summary>
        Task<Language> GetLanguageByIdAsync(int languageId);
    }
}
