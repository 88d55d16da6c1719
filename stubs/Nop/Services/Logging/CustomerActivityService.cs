// Stand-in for nopCommerce 4.60 (Nop.Services): customer activity service over the in-memory ActivityLog tables.
using Nop.Core;
using Nop.Core.Domain.Logging;
using Nop.Data;

namespace Nop.Services.Logging
{
    /// <summary>
    /// Customer activity service
    /// </summary>
    public partial class CustomerActivityService : ICustomerActivityService
    {
        #region Fields

        private readonly IRepository<ActivityLog> _activityLogRepository;
        private readonly IRepository<ActivityLogType> _activityLogTypeRepository;
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        public CustomerActivityService(IRepository<ActivityLog> activityLogRepository,
            IRepository<ActivityLogType> activityLogTypeRepository,
            IWorkContext workContext)
        {
            _activityLogRepository = activityLogRepository;
            _activityLogTypeRepository = activityLogTypeRepository;
            _workContext = workContext;
        }

        #endregion

        #region Methods

        public virtual async Task<ActivityLog> InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null)
        {
            var customer = await _workContext.GetCurrentCustomerAsync();
            if (customer == null)
                return null;

            var activityLogType = _activityLogTypeRepository.Table.FirstOrDefault(type => type.SystemKeyword == systemKeyword);
            if (!activityLogType?.Enabled ?? true)
                return null;

            // Unlike nopCommerce, which also stores the request's IP address with each entry, this
            // stub records none.
            var logItem = new ActivityLog
            {
                ActivityLogTypeId = activityLogType.Id,
                EntityId = entity?.Id,
                EntityName = entity?.GetType().Name,
                CustomerId = customer.Id,
                Comment = comment ?? string.Empty,
                CreatedOnUtc = DateTime.UtcNow
            };
            await _activityLogRepository.InsertAsync(logItem);

            return logItem;
        }

        #endregion
    }
}
