/*
 * Requests the ix variant of the Ambir scanner driver. It uses its own command word and a single
 * settings URL, so the utility receives two tokens instead of the three sent by the non-ix step.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallAmbirDs687ixIdCardScannerDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-ambiridcardscannerdriver-ix",
                Settings.Default.AmbirDs687ixIdCardScannerDriverUrl
            };
        }

        #endregion
    }
}
