// Stand-in for nopCommerce 4.60 (Nop.Services): customer activity service contract (members the plug-in calls).
using Nop.Core;
using Nop.Core.Domain.Logging;

namespace Nop.Services.Logging
{
    /// <summary>
    /// Customer activity service
    /// </summary>
    public partial interface ICustomerActivityService
    {
        /// <summary>
        /// Inserts an activity log item for the current customer; returns null (nothing logged) when the activity type
        /// of the keyword is not installed or is disabled, as nop does
        /// </summary>
        Task<ActivityLog> InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null);
    }
}
