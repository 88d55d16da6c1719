// Stand-in for nopCommerce 4.60 (Nop.Core): an entity which supports slugs.
namespace Nop.Core.Domain.Seo
{
    /// <summary>
    /// Represents an entity which supports slugs
    /// </summary>
    public partial interface ISlugSupported
    {
    }
}
