/*
 * Adds a try-style lookup of the installed DYMO label printer driver's version to the generic
 * installed check.
 */
using System;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    public interface IDymoLabelPrinterDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        bool TryGetInstalledDriverVersion(out Version version);
    }
}
