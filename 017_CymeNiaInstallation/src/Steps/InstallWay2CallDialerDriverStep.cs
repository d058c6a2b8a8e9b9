/*
 * Asks the utility to install the Way2Call dialer driver with three parameters: the driver URL,
 * then the Visual C++ redistributable X86 and X64 URLs. This gives four tokens in total.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Installation.Properties;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class InstallWay2CallDialerDriverStep : InstallationStep
    {
        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "install-way2calldialerdriver",
                Settings.Default.Way2CallDialerDriverUrl,
                Settings.Default.VisualCppRedistributableX86Url,
                Settings.Default.VisualCppRedistributableX64Url
            };
        }

        #endregion
    }
}
