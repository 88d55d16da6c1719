// Stand-in for nopCommerce 4.60 (Nop.Services): date/time helper using the machine's local time zone.
namespace Nop.Services.Helpers
{
    /// <summary>
    /// Date/time helper
    /// </summary>
    public partial class DateTimeHelper : IDateTimeHelper
    {
        #region Methods

        public virtual async Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind)
        {
            dt = DateTime.SpecifyKind(dt, sourceDateTimeKind);
            if (sourceDateTimeKind == DateTimeKind.Local && TimeZoneInfo.Local.IsInvalidTime(dt))
                return dt;

            return TimeZoneInfo.ConvertTime(dt, await GetCurrentTimeZoneAsync());
        }

        public virtual DateTime ConvertToUtcTime(DateTime dt, TimeZoneInfo sourceTimeZone)
        {
            if (sourceTimeZone.IsInvalidTime(dt))
                return dt;

            return TimeZoneInfo.ConvertTimeToUtc(dt, sourceTimeZone);
        }

        public virtual async Task<TimeZoneInfo> GetCurrentTimeZoneAsync()
        {
            // This stub always gives the machine's local zone; nopCommerce picks the customer's
            // chosen zone or the store's configured default.
            return TimeZoneInfo.Local;
        }

        #endregion
    }
}
