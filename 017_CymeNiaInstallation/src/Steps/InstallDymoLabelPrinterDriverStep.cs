/*
 * Asks the utility to install the Dymo label printer driver. It passes the driver URL first and
 * the .NET Framework 3.5 installer URL second, as parameters of the same command.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallDymoLabelPrinterDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-dymolabelprinterdriver",
                Settings.Default.DymoLabelPrinterDriverUrl,
                Settings.Default.NetFramework35Url
            };
        }

        #endregion
    }
}
