// Stand-in for nopCommerce 4.60 (Nop.Core): a currency (placeholder: the namespace is imported, no member is used).
namespace Nop.Core.Domain.Directory
{
    /// <summary>
    /// Represents a currency (placeholder: the namespace is imported, no member is used)
    /// </summary>
    public partial class Currency : BaseEntity
    {
    }
}
