// Stand-in for nopCommerce 4.60 (Nop.Core): order settings (placeholder: the namespace is imported, no member is used).
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Orders
{
    /// <summary>
    /// Represents order settings (placeholder: the namespace is imported, no member is used)
    /// </summary>
    public partial class OrderSettings : ISettings
    {
    }
}
