/*
 * Compares two DateTimes by calendar day only, so two times on the same day give 0.
 */
using System;

namespace CymeNia.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static int CompareToIgnoreTime (this DateTime dateTime, DateTime second)
        {
            return dateTime.Date.CompareTo(second.Date);
        }
    }
}
