// Stand-in for nopCommerce 4.60 (Nop.Services): notification service contract (+ the drain the host uses instead of TempData).
namespace Nop.Services.Messages
{
    /// <summary>
    /// Notification service: messages for the admin page, kept per request (scope) until the host takes them
    /// </summary>
    public partial interface INotificationService
    {
        /// <summary>Adds a notification</summary>
        void Notification(NotifyType type, string message, bool encode = true);

        /// <summary>Adds a success notification</summary>
        void SuccessNotification(string message, bool encode = true);

        /// <summary>Adds a warning notification</summary>
        void WarningNotification(string message, bool encode = true);

        /// <summary>Adds an error notification</summary>
        void ErrorNotification(string message, bool encode = true);

        /// <summary>
        /// Stand-in only (nop keeps the messages in TempData): returns the notifications added so far, in order, and
        /// empties the queue
        /// </summary>
        IList<NotifyData> TakeNotifications();
    }
}
