// Stand-in for nopCommerce 4.60 (Nop.Web): system warning level.
namespace Nop.Web.Areas.Admin.Models.Common
{
    /// <summary>
    /// Represents a system warning level enumeration
    /// </summary>
    public enum SystemWarningLevel
    {
        /// <summary>
        /// Pass
        /// </summary>
        Pass,

        /// <summary>
        /// Recommendation
        /// </summary>
        Recommendation,

        /// <summary>
        /// Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Fail
        /// </summary>
        Fail
    }
}
