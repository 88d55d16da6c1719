// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): localized locale model.
namespace Nop.Web.Framework.Models
{
    /// <summary>
    /// Represents localized locale model
    /// </summary>
    public partial interface ILocalizedLocaleModel
    {
        /// <summary>
        /// Gets or sets the language identifier
        /// </summary>
        int LanguageId { get; set; }
    }
}
