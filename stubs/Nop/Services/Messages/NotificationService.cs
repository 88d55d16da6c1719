// Stand-in for nopCommerce 4.60 (Nop.Services): notification service keeping the messages in memory (per scope).
namespace Nop.Services.Messages
{
    /// <summary>
    /// Notification service (registered scoped: one queue per request)
    /// </summary>
    public partial class NotificationService : INotificationService
    {
        #region Fields

        /// <summary>
        /// Unlike nopCommerce, which keeps notifications in TempData so they survive a redirect,
        /// this list lasts only as long as the service instance.
        /// </summary>
        private readonly List<NotifyData> _notifications = new();

        #endregion

        #region Methods

        public virtual void Notification(NotifyType type, string message, bool encode = true)
        {
            lock (_notifications)
                _notifications.Add(new NotifyData { Type = type, Message = message, Encode = encode });
        }

        public virtual void SuccessNotification(string message, bool encode = true)
        {
            Notification(NotifyType.Success, message, encode);
        }

        public virtual void WarningNotification(string message, bool encode = true)
        {
            Notification(NotifyType.Warning, message, encode);
        }

        public virtual void ErrorNotification(string message, bool encode = true)
        {
            Notification(NotifyType.Error, message, encode);
        }

        public virtual IList<NotifyData> TakeNotifications()
        {
            lock (_notifications)
            {
                var result = _notifications.ToList();
                _notifications.Clear();

                return result;
            }
        }

        #endregion
    }
}
