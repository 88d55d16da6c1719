// Stand-in for nopCommerce 4.60 (Nop.Services): URL record (slug) service over the in-memory UrlRecord table.
using System.Globalization;
using System.Text;
using Nop.Core;
using Nop.Core.Domain.Seo;
using Nop.Data;

namespace Nop.Services.Seo
{
    /// <summary>
    /// URL record service (nop's default SEO settings: no conversion of non-western characters, unicode allowed in URLs)
    /// </summary>
    public partial class UrlRecordService : IUrlRecordService
    {
        #region Fields

        /// <summary>Maximum length of a slug (NopSeoDefaults.SearchEngineNameLength)</summary>
        protected const int SEARCH_ENGINE_NAME_LENGTH = 200;

        private readonly IRepository<UrlRecord> _urlRecordRepository;

        #endregion

        #region Ctor

        public UrlRecordService(IRepository<UrlRecord> urlRecordRepository)
        {
            _urlRecordRepository = urlRecordRepository;
        }

        #endregion

        #region Utilities

        /// <summary>Gets the URL record of a slug (case-insensitive), the active ones first</summary>
        protected virtual UrlRecord GetBySlug(string slug)
        {
            return _urlRecordRepository.Table
                .Where(ur => string.Equals(ur.Slug, slug, StringComparison.InvariantCultureIgnoreCase))
                .OrderByDescending(ur => ur.IsActive).ThenBy(ur => ur.Id)
                .FirstOrDefault();
        }

        #endregion

        #region Methods

        public virtual async Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId)
        {
            return _urlRecordRepository.Table
                .Where(ur => ur.EntityId == entityId && ur.EntityName == entityName && ur.LanguageId == languageId && ur.IsActive)
                .OrderByDescending(ur => ur.Id)
                .FirstOrDefault()?.Slug ?? string.Empty;
        }

        public virtual async Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty) where T : BaseEntity, ISlugSupported
        {
            ArgumentNullException.ThrowIfNull(entity);

            var entityName = entity.GetType().Name;

            //use name if sename is not specified
            if (string.IsNullOrWhiteSpace(seName) && !string.IsNullOrWhiteSpace(name))
                seName = name;

            seName = await GetSeNameAsync(seName, false, true);
            if (seName?.Length > SEARCH_ENGINE_NAME_LENGTH)
                seName = seName[..SEARCH_ENGINE_NAME_LENGTH];

            if (string.IsNullOrWhiteSpace(seName))
            {
                if (!ensureNotEmpty)
                    return seName;

                seName = entity.Id.ToString();
            }

            //ensure no other entity uses this slug yet
            var tempSeName = seName;
            for (var i = 2; ; i++)
            {
                // nopCommerce also treats a slug as taken when it is in the SEO settings' list of
                // reserved slugs or equals a language's SEO code; this stub checks only other URL
                // records, so such slugs come back unchanged.
                var urlRecord = GetBySlug(tempSeName);
                if (urlRecord == null || urlRecord.EntityId == entity.Id && urlRecord.EntityName.Equals(entityName, StringComparison.InvariantCultureIgnoreCase))
                    return tempSeName;

                tempSeName = $"{seName}-{i}";
            }
        }

        public virtual async Task SaveSlugAsync<T>(T entity, string slug, int languageId) where T : BaseEntity, ISlugSupported
        {
            ArgumentNullException.ThrowIfNull(entity);

            var entityName = entity.GetType().Name;
            var allUrlRecords = _urlRecordRepository.Table
                .Where(ur => ur.EntityId == entity.Id && ur.EntityName == entityName && ur.LanguageId == languageId)
                .OrderByDescending(ur => ur.Id)
                .ToList();
            var activeUrlRecord = allUrlRecords.FirstOrDefault(ur => ur.IsActive);

            if (string.IsNullOrWhiteSpace(slug))
            {
                //disable the previous active URL record
                if (activeUrlRecord != null)
                {
                    activeUrlRecord.IsActive = false;
                    await _urlRecordRepository.UpdateAsync(activeUrlRecord);
                }

                return;
            }

            //it should not be the same slug as in the active URL record
            if (activeUrlRecord?.Slug.Equals(slug, StringComparison.InvariantCultureIgnoreCase) ?? false)
                return;

            //reactivate a former record with this slug, or insert a new one
            var nonActiveRecordWithSpecifiedSlug = allUrlRecords
                .FirstOrDefault(ur => !ur.IsActive && ur.Slug.Equals(slug, StringComparison.InvariantCultureIgnoreCase));
            if (nonActiveRecordWithSpecifiedSlug != null)
            {
                nonActiveRecordWithSpecifiedSlug.IsActive = true;
                await _urlRecordRepository.UpdateAsync(nonActiveRecordWithSpecifiedSlug);
            }
            else
                await _urlRecordRepository.InsertAsync(new UrlRecord
                {
                    EntityId = entity.Id,
                    EntityName = entityName,
                    Slug = slug,
                    LanguageId = languageId,
                    IsActive = true
                });

            if (activeUrlRecord != null)
            {
                activeUrlRecord.IsActive = false;
                await _urlRecordRepository.UpdateAsync(activeUrlRecord);
            }
        }

        public virtual async Task<string> GetSeNameAsync(string name, bool convertNonWesternChars, bool allowUnicodeCharsInUrls)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            const string okChars = "abcdefghijklmnopqrstuvwxyz1234567890 _-";
            // nopCommerce converts non-western characters through a lookup table of replacements;
            // the conversion branch below instead strips combining marks after Unicode
            // decomposition, so letters that do not decompose into a base letter are not
            // converted.
            name = name.Trim().ToLowerInvariant();

            //remove the accents: "é" -> "e"
            if (convertNonWesternChars)
                name = new string(name.Normalize(NormalizationForm.FormD)
                    .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
                    .Normalize(NormalizationForm.FormC);

            var sb = new StringBuilder();
            foreach (var c in name.Where(c => okChars.Contains(c) || allowUnicodeCharsInUrls && char.IsLetterOrDigit(c)))
                sb.Append(c);

            var seName = sb.ToString().Replace(" ", "-");
            while (seName.Contains("--"))
                seName = seName.Replace("--", "-");
            while (seName.Contains("__"))
                seName = seName.Replace("__", "_");

            return seName;
        }

        #endregion
    }
}
