// Stand-in for nopCommerce 4.60 (Nop.Services): date range service over the in-memory repository.
using Nop.Core.Domain.Shipping;
using Nop.Data;

namespace Nop.Services.Shipping.Date
{
    /// <summary>
    /// Date range service
    /// </summary>
    public partial class DateRangeService : IDateRangeService
    {
        #region Fields

        private readonly IRepository<DeliveryDate> _deliveryDateRepository;

        #endregion

        #region Ctor

        public DateRangeService(IRepository<DeliveryDate> deliveryDateRepository)
        {
            _deliveryDateRepository = deliveryDateRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<DeliveryDate>> GetAllDeliveryDatesAsync()
        {
            return await _deliveryDateRepository.GetAllAsync(query => query.OrderBy(dd => dd.DisplayOrder).ThenBy(dd => dd.Id));
        }

        #endregion
    }
}
