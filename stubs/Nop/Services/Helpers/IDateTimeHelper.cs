// Stand-in for nopCommerce 4.60 (Nop.Services): date/time helper contract (members the plug-in calls).
namespace Nop.Services.Helpers
{
    /// <summary>
    /// Date/time helper
    /// </summary>
    public partial interface IDateTimeHelper
    {
        /// <summary>Converts a date/time of the given kind to the current user's time zone</summary>
        Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind);

        /// <summary>Converts a date/time of the source time zone to UTC (an invalid time is returned as it is)</summary>
        DateTime ConvertToUtcTime(DateTime dt, TimeZoneInfo sourceTimeZone);

        /// <summary>Gets the current user's time zone (the stand-in: the machine's local time zone, nop's default store time zone)</summary>
        Task<TimeZoneInfo> GetCurrentTimeZoneAsync();
    }
}
