/*
 * Builds the utility tokens for installing the DigitalPersona fingerprint reader driver: the
 * command word, then the X86 URL, then the X64 URL. Each URL is read from Settings.Default
 * whenever GetArguments is called.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallDigitalPersonaFingerprintDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-digitalpersonafingerprintreaderdriver",
                Settings.Default.DigitalPersonaFingerprintReaderDriverX86Url,
                Settings.Default.DigitalPersonaFingerprintReaderDriverX64Url
            };
        }

        #endregion
    }
}
