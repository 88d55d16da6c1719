// Stand-in for nopCommerce 4.60 (Nop.Services): a notification message.
namespace Nop.Services.Messages
{
    /// <summary>
    /// Notification message
    /// </summary>
    public partial class NotifyData
    {
        /// <summary>Gets or sets the message type</summary>
        public NotifyType Type { get; set; }

        /// <summary>Gets or sets the message text</summary>
        public string Message { get; set; }

        /// <summary>Gets or sets whether the message must be HTML-encoded when shown</summary>
        public bool Encode { get; set; }
    }
}
