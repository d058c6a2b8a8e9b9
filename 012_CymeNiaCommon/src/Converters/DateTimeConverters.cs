#region Using Directives

using System;

#endregion

namespace CymeNia.Common.Converters
{
    /// <summary>
    /// This class stores a series of DateTime convert methods for internal usage
    /// </summary>
    public static class DateTimeConverters
    {
        #region Constants

        /// <summary>
        /// Builds a new UTC value on each access. Adding to it keeps DateTimeKind.Utc, so results
        /// are UTC as well.
        /// </summary>
        private static DateTime UnixEpoch => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #endregion

        #region Public Methods

        /// <summary>
        /// Convert an time represented by milliseconds offset from JavaScript to DateTime (UTC)
        /// </summary>
        /// <param name="jsTime">the time represented by milliseconds offset from JavaScript</param>
        /// <returns>DateTime represented by milliseconds offset from JavaScript</returns>
        public static DateTime ToDateTime(long jsTime)
        {
            // Negative values give dates before the epoch. For example, 86400000 gives 1970-01-02
            // 00:00 UTC.
            return UnixEpoch.AddMilliseconds(jsTime);
        }

        #endregion
    }
}
