namespace CymeNia.Installation.Checkers
{
    /// <summary>
    /// Checker for if the Epson Receipt Printer driver is installed
    /// </summary>
    public interface IEpsonReceiptPrinterDriverInstalledChecker
    {
        /// <summary>
        /// Returns true only when the installed driver meets the required minimum version.
        /// </summary>
        bool CheckIfEpsonReceiptPrinterDriverInstalled();
    }
}
