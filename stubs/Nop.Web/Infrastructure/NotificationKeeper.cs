// Stand-in for nopCommerce 4.60's web host (Nop.Web): keeps the notifications a request left unshown (a redirect) for the customer's next page, as nopCommerce does through TempData.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Services.Messages;

namespace Nop.Web.Infrastructure
{
    /// <summary>
    /// Keeps the notifications not shown by a request, per current customer, until the next page shows them
    /// </summary>
    public class NotificationKeeper : IMiddleware
    {
        #region Fields

        private readonly Dictionary<int, List<NotifyData>> _kept = new();

        #endregion

        #region Utilities

        /// <summary>
        /// Gets the identifier of the current customer of the request
        /// </summary>
        /// <param name="requestServices">Services of the request</param>
        /// <returns>Customer identifier</returns>
        private static async Task<int> GetCustomerIdAsync(IServiceProvider requestServices)
        {
            return (await requestServices.GetRequiredService<IWorkContext>().GetCurrentCustomerAsync())?.Id ?? 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the request, then keeps the notifications it did not show
        /// </summary>
        /// <param name="context">HTTP context</param>
        /// <param name="next">Next middleware</param>
        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            await next(context);

            var left = context.RequestServices.GetRequiredService<INotificationService>().TakeNotifications();
            if (!left.Any())
                return;

            var customerId = await GetCustomerIdAsync(context.RequestServices);
            lock (_kept)
            {
                if (!_kept.TryGetValue(customerId, out var kept))
                    _kept[customerId] = kept = new List<NotifyData>();
                kept.AddRange(left);
            }
        }

        /// <summary>
        /// Takes the notifications kept for the current customer and those of the current request
        /// </summary>
        /// <param name="requestServices">Services of the request</param>
        /// <returns>Notifications to show</returns>
        public async Task<IList<NotifyData>> TakeNotificationsAsync(IServiceProvider requestServices)
        {
            var customerId = await GetCustomerIdAsync(requestServices);
            List<NotifyData> kept;
            lock (_kept)
                _kept.Remove(customerId, out kept);

            return (kept ?? new List<NotifyData>()).Concat(requestServices.GetRequiredService<INotificationService>().TakeNotifications()).ToList();
        }

        #endregion
    }
}
