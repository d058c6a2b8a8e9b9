/*
 * Builds the tokens for installing the Epson receipt printer driver: command word, X86 URL, X64
 * URL. The registry checker in this assembly treats version 5.7 or later of this driver as
 * installed.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallEpsonReceiptPrinterDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-epsonreceiptprinterdriver",
                Settings.Default.EpsonReceiptPrinterDriverX86Url,
                Settings.Default.EpsonReceiptPrinterDriverX64Url
            };
        }

        #endregion
    }
}
