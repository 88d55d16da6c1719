// Stand-in for nopCommerce 4.60 (Nop.Core): settings marker interface.
namespace Nop.Core.Configuration
{
    /// <summary>
    /// Setting interface
    /// </summary>
    public partial interface ISettings
    {
    }
}
