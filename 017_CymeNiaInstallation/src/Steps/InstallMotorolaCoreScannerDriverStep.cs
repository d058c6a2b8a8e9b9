/*
 * Builds the tokens for installing the Motorola core scanner driver: the command word, then the
 * X86 URL, then the X64 URL. Both URLs are read from application settings each time GetArguments
 * runs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallMotorolaCoreScannerDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-motorolacorescannerdriver",
                Settings.Default.MotorolaCoreScannerDriverX86Url,
                Settings.Default.MotorolaCoreScannerDriverX64Url
            };
        }

        #endregion
    }
}
