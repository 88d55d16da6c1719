// Stand-in for nopCommerce 4.60 (Nop.Services): currency service contract (placeholder: the namespace is imported, no member is used).
namespace Nop.Services.Directory
{
    /// <summary>
    /// Currency service
    /// </summary>
    public partial interface ICurrencyService
    {
    }
}
