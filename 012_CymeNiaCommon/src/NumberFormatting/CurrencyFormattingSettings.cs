/*
 * Carries the negative-currency pattern number that NumberFormatter applies.
 */
namespace CymeNia.Common.NumberFormatting
{
    public class CurrencyFormattingSettings
    {
        public int CurrencyNegativePattern { get; set; }
    }
}
