// Stand-in for nopCommerce 4.60 (Nop.Services): miscellaneous plug-in contract.
using Nop.Services.Plugins;

namespace Nop.Services.Common
{
    /// <summary>
    /// Miscellaneous plug-in
    /// </summary>
    public partial interface IMiscPlugin : IPlugin
    {
    }
}
