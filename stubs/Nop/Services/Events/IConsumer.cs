// Stand-in for nopCommerce 4.60 (Nop.Services): event consumer interface.
namespace Nop.Services.Events
{
    /// <summary>
    /// Consumer interface
    /// </summary>
    /// <typeparam name="T">Type of the event</typeparam>
    public partial interface IConsumer<T>
    {
        /// <summary>
        /// Handle event
        /// </summary>
        /// <param name="eventMessage">Event</param>
        Task HandleEventAsync(T eventMessage);
    }
}
