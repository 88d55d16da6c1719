// Stand-in for nopCommerce 4.60 (Nop.Services): date range service contract (members the plug-in calls).
using Nop.Core.Domain.Shipping;

namespace Nop.Services.Shipping.Date
{
    /// <summary>
    /// Date range service
    /// </summary>
    public partial interface IDateRangeService
    {
        /// <summary>Gets all delivery dates, ordered by display order</summary>
        Task<IList<DeliveryDate>> GetAllDeliveryDatesAsync();
    }
}
