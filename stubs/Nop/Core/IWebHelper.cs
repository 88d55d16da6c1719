// Stand-in for nopCommerce 4.60 (Nop.Core): web helper interface.
namespace Nop.Core
{
    /// <summary>
    /// Represents a web helper
    /// </summary>
    public partial interface IWebHelper
    {
        /// <summary>
        /// Gets store location (with a trailing slash)
        /// </summary>
        /// <param name="useSsl">Whether to get SSL secured URL; pass null to determine automatically</param>
        string GetStoreLocation(bool? useSsl = null);
    }
}
