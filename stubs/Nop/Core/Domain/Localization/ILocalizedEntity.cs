// Stand-in for nopCommerce 4.60 (Nop.Core): a localized entity.
namespace Nop.Core.Domain.Localization
{
    /// <summary>
    /// Represents a localized entity
    /// </summary>
    public partial interface ILocalizedEntity
    {
    }
}
