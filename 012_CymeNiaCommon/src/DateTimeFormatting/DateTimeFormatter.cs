/*
 * Turns a DateTime into display text for each DateTimeFormat value using the current thread's
 * culture. The public extension picks one or more standard or custom .NET format strings, then
 * patches the text: it inserts seconds or milliseconds by replacing the minutes part, prefixes an
 * abbreviated day name, or strips the year. The private overload does the actual ToString and,
 * when asked, shortens a four-digit year to its last two digits.
 */
#region Using Directives

using System;
using System.Threading;

#endregion

namespace CymeNia.Common.DateTimeFormatting
{
    /// <summary>
    /// This class stores a series of DateTime help methods
    /// </summary>
    public static class DateTimeFormatter
    {
        #region Public Methods

        /// <summary>
        /// Formats a DateTime result to a presentation format
        /// </summary>
        /// <param name="value">The  value</param>
        /// <param name="outputFormat">The output format</param>
        /// <param name="shortenYear">Determines whether to use 2 digit year representation.</param>
        /// <returns>The formatted date result</returns>
        public static string Format(this DateTime value, DateTimeFormat outputFormat, bool shortenYear = true)
        {
            switch (outputFormat)
            {
                case DateTimeFormat.ShortDate:
                    return Format(value, "d", shortenYear);

                case DateTimeFormat.ShortTime:
                    return Format(value, "t", false);

                case DateTimeFormat.ShortTimeWithSeconds:
                    return Format(value, "T", false);

                case DateTimeFormat.ShortTimeWithMilliseconds:
                    // The ":mm:ss" piece of the long time is replaced by ":mm:ss.fff"; for
                    // 14:05:09.123 in en-US, "2:05:09 PM" becomes "2:05:09.123 PM".
                    return Format(value, "T", shortenYear).Replace(Format(value, ":mm:ss", true), Format(value, ":mm:ss.fff", true));

                case DateTimeFormat.ShortDateTime:
                    return Format(value, "g", shortenYear);

                case DateTimeFormat.ShortDateTimeWithSeconds:
                    // The "g" pattern has no seconds, so the ":mm" piece is widened; in en-US,
                    // 1/5/2024 14:05:09 gives "1/5/24 2:05 PM" and then "1/5/24 2:05:09 PM".
                    return Format(value, "g", shortenYear).Replace(Format(value, ":mm", true), Format(value, ":mm:ss", true));

                case DateTimeFormat.ShortDateTimeWithMilliseconds:
                    return Format(value, "g", shortenYear).Replace(Format(value, ":mm", true), Format(value, ":mm:ss.fff", true));

                case DateTimeFormat.MedDate:
                    // Prefixes the abbreviated day name, e.g. "Fri 1/5/24" in en-US.
                    return Format(value, "ddd", false) + " " + Format(value, "d", shortenYear);

                case DateTimeFormat.MedDateTime:
                    return Format(value, "ddd", false) + " " + Format(value, "g", shortenYear);

                case DateTimeFormat.MedDateTimeWithSeconds:
                    return Format(value, "ddd", false) + " " + Format(value, "g", shortenYear).Replace(Format(value, ":mm", true),
                                                                                                       Format(value, ":mm:ss", true));

                case DateTimeFormat.MedDateTimeWithMilliseconds:
                    return Format(value, "ddd", false) + " " + Format(value, "g", shortenYear).Replace(Format(value, ":mm", true),
                                                                                                       Format(value, ":mm:ss.fff", true));

                case DateTimeFormat.MedDateTimeTwoLines:
                    return Format(value, "ddd", false) + " " + Format(value, "d", shortenYear) + Environment.NewLine + Format(value, "t", false);

                case DateTimeFormat.FullDate:
                    return Format(value, "D", shortenYear);

                case DateTimeFormat.FullDateTime:
                    return Format(value, "f", shortenYear);

                case DateTimeFormat.FullDateFullTime:
                    return Format(value, "F", shortenYear);

                case DateTimeFormat.MonthDay:
                    return Format(value, "m", false);

                case DateTimeFormat.MonthYear:
                    // With shortenYear, the year is cut to two digits and a ", " before it becomes
                    // " '", so a pattern giving "January, 24" yields "January '24".
                    return shortenYear ? Format(value, "y", true).Replace(", ", " '") : Format(value, "y", false);

                case DateTimeFormat.DayNameMonthDay:
                case DateTimeFormat.LongMonthDay:
                    // Removes the year from the long date whatever separator precedes it; in
                    // en-US, "Friday, January 5, 2024" becomes "Friday, January 5". The year is
                    // left at four digits here so that the match on value.Year succeeds.
                    return Format(value, "D", false)
                        .Replace(", " + value.Year, string.Empty)
                        .Replace("/" + value.Year, string.Empty)
                        .Replace(" " + value.Year, string.Empty);

                case DateTimeFormat.Day:
                    return Format(value, "dd", false);

                case DateTimeFormat.DayName:
                    return Format(value, "dddd", false);

                case DateTimeFormat.DayNameAbbreviated:
                    return Format(value, "ddd", false);

                case DateTimeFormat.LongDateTime:
                    return Format(value, "G", shortenYear);

                default:
                    // Any DateTimeFormat value not listed above is rejected.
                    throw new ArgumentOutOfRangeException("outputFormat", outputFormat, "Invalid value provided for the parameter 'outputFormat'.");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Formats a DateTime result to a presentation format according to the current culture info.
        /// </summary>
        /// <param name="value">The  value</param>
        /// <param name="outputFormat">The output format</param>
        /// <param name="shortenYear">Determines whether to use 2 digit year representation.</param>
        /// <returns>The formatted date result according to the current culture info.</returns>
        private static string Format(DateTime value, string outputFormat, bool shortenYear = true)
        {
            // Uses the calling thread's culture, so the same value can format differently on
            // different threads.
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var result = value.ToString(outputFormat, cultureInfo);

            // Shortening applies only from year 100 upward; smaller years are returned as
            // formatted.
            if (!shortenYear || value.Year < 100)
            {
                return result;
            }

            // Replaces the year text with its third and fourth digits: for 2024, "1/5/2024"
            // becomes "1/5/24".
            result = result.Replace(value.Year.ToString(cultureInfo), value.Year.ToString(cultureInfo).Substring(2, 2));

            return result;
        }

        #endregion
    }
}
