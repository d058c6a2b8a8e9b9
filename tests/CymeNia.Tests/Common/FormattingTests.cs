/*
 * Pins the output of the date and currency extension methods under en-US, then checks
 * EmailValidator on one accepted input and a few rejected ones.
 */
using System;
using System.Globalization;
using System.Threading;
using CymeNia.Common.DateTimeFormatting;
using CymeNia.Common.NumberFormatting;
using CymeNia.Common.Validation;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class FormattingTests
    {
        [Fact]
        public void FormatsDatesAndCurrencyInTheCurrentCulture()
        {
            // The formatters read the current thread culture, so it is saved here and restored in
            // finally. Without that, en-US would stay set and leak into later tests on the same
            // thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var date = new DateTime(2024, 3, 4, 15, 7, 9);

                Assert.Equal("3/4/24", date.Format(DateTimeFormat.ShortDate));
                // Passing false turns the default short date's two-digit year into the full year,
                // so 24 becomes 2024.
                Assert.Equal("3/4/2024", date.Format(DateTimeFormat.ShortDate, false));
                Assert.Equal("Monday, March 4", date.Format(DateTimeFormat.DayNameMonthDay));
                // CurrencyNegativePattern chooses the negative layout, as in NumberFormatInfo: 0
                // wraps the amount in parentheses and 1 puts a minus sign in front.
                Assert.Equal("($12.50)", (-12.5m).FormatAsCurrency(new CurrencyFormattingSettings { CurrencyNegativePattern = 0 }));
                Assert.Equal("-$12.50", (-12.5m).FormatAsCurrency(new CurrencyFormattingSettings { CurrencyNegativePattern = 1 }));
                // An undefined enum value is expected to throw rather than fall back to some other
                // format.
                Assert.Throws<ArgumentOutOfRangeException>(() => date.Format((DateTimeFormat)99));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ValidatesEmailAddresses()
        {
            Assert.True(EmailValidator.IsValid("support@cymenia.example"));
            Assert.False(EmailValidator.IsValid("support@"));
            // Text after a valid address must make the check fail, so the whole string has to be
            // an address, not merely contain one.
            Assert.False(EmailValidator.IsValid("support@cymenia.example and more"));
            Assert.False(EmailValidator.IsValid(" "));
        }
    }
}
