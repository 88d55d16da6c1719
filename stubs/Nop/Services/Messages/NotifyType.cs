// Stand-in for nopCommerce 4.60 (Nop.Services): notification types.
namespace Nop.Services.Messages
{
    /// <summary>
    /// Notification type
    /// </summary>
    public enum NotifyType
    {
        /// <summary>Success</summary>
        Success,

        /// <summary>Error</summary>
        Error,

        /// <summary>Warning</summary>
        Warning
    }
}
