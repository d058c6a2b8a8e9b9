/*
 * Requests installation of the Ambir DS687 ID card scanner driver. It sends the command word
 * followed by the X86 and then the X64 download URLs, both read from application settings each
 * time GetArguments runs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallAmbirDs687IdCardScannerDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-ambiridcardscannerdriver",
                Settings.Default.AmbirDs687IdCardScannerDriverX86Url,
                Settings.Default.AmbirDs687IdCardScannerDriverX64Url
            };
        }

        #endregion
    }
}
