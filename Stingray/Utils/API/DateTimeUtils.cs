using System;

namespace Stingray.Utils.API
{
    /// <summary>
    /// Conversions between dates and spans since the Unix epoch (1 January 1970, UTC).
    /// </summary>
    public static class DateTimeUtils
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Returns the UTC date that lies the given span after the epoch.
        /// </summary>
        public static DateTime GetDateTimeFromUnixEpochTimeSpan(TimeSpan sinceEpoch)
        {
            return UNIX_EPOCH + sinceEpoch;
        }

        /// <summary>
        /// Returns the span from the epoch to the date; a date of unspecified kind counts as local
        /// time.
        /// </summary>
        public static TimeSpan GetUnixEpochUTC(this DateTime dateTime)
        {
            return dateTime.ToUniversalTime() - UNIX_EPOCH;
        }
    }
}
