// Stand-in for nopCommerce 4.60 (Nop.Core): localization settings.
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Localization
{
    /// <summary>
    /// Represents localization settings
    /// </summary>
    public partial class LocalizationSettings : ISettings
    {
    }
}
