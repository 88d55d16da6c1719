// Stand-in for nopCommerce 4.60 (Nop.Services): language service over the in-memory repository.
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Services.Localization
{
    /// <summary>
    /// Language service
    /// </summary>
    public partial class LanguageService : ILanguageService
    {
        #region Fields

        private readonly IRepository<Language> _languageRepository;

        #endregion

        #region Ctor

        public LanguageService(IRepository<Language> languageRepository)
        {
            _languageRepository = languageRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This stub has no store id parameter and no store-mapping filter, while nopCommerce's
        /// version can limit the languages to one store.
        /// </summary>
        public virtual async Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false)
        {
            return await _languageRepository.GetAllAsync(query =>
                query.Where(l => showHidden || l.Published).OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id));
        }

        public virtual async Task<Language> GetLanguageByIdAsync(int languageId)
        {
            return await _languageRepository.GetByIdAsync(languageId);
        }

        #endregion
    }
}
