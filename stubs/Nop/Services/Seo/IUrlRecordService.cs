// Stand-in for nopCommerce 4.60 (Nop.Services): URL record (slug) service contract (members the plug-in and the stand-in call).
using Nop.Core;
using Nop.Core.Domain.Seo;

namespace Nop.Services.Seo
{
    /// <summary>
    /// URL record service: slugs of entities (table UrlRecord)
    /// </summary>
    public partial interface IUrlRecordService
    {
        /// <summary>Gets the active slug of an entity in a language, or "" when there is none</summary>
        Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId);

        /// <summary>
        /// Makes a URL-friendly, unique slug for the entity: seName (or name when seName is empty) made SEO friendly;
        /// if empty, the entity id when ensureNotEmpty, else ""; "-2", "-3", … is appended while another entity uses it
        /// </summary>
        Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty) where T : BaseEntity, ISlugSupported;

        /// <summary>Saves the slug of an entity in a language (the former active slug is kept inactive; an empty slug deactivates)</summary>
        Task SaveSlugAsync<T>(T entity, string slug, int languageId) where T : BaseEntity, ISlugSupported;

        /// <summary>
        /// Gets the SEO friendly form of a name: lower case, letters/digits/space/'_'/'-' kept, spaces -> '-', no doubled '-'/'_'
        /// (accents removed when convertNonWesternChars; non-latin letters kept only when allowUnicodeCharsInUrls)
        /// </summary>
        Task<string> GetSeNameAsync(string name, bool convertNonWesternChars, bool allowUnicodeCharsInUrls);
    }
}
