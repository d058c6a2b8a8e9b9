/*
 * Formats a number with the "C" currency format in the current thread culture, taking only the
 * negative pattern from the settings.
 */
using System;
using System.Globalization;
using System.Threading;

namespace CymeNia.Common.NumberFormatting
{
    public static class NumberFormatter
    {
        public static string FormatAsCurrency<T>(this T number, CurrencyFormattingSettings currencyFormattingSettings)
            where T : struct, IFormattable
        {
            // The clone is writable and local, so the pattern change does not alter the culture
            // that other code on the thread uses.
            var numberFormatInfo = GetNumberFormatInfoCopy();
            // NumberFormatInfo rejects values outside 0 to 16 with ArgumentOutOfRangeException.
            numberFormatInfo.CurrencyNegativePattern = currencyFormattingSettings.CurrencyNegativePattern;

            return number.FormatAsCurrency(numberFormatInfo);
        }

        private static string FormatAsCurrency(this IFormattable number, IFormatProvider formatProvider)
        {
            return number.Format("C", formatProvider);
        }

        private static string Format(this IFormattable number, string format, IFormatProvider formatProvider)
        {
            return number.ToString(format, formatProvider);
        }

        private static NumberFormatInfo GetNumberFormatInfoCopy()
        {
            return (NumberFormatInfo)Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
        }
    }
}
