/*
 * Contract for asynchronously removing outdated DYMO label software, reporting whether removal
 * succeeded.
 */
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    public interface IObsoleteDymoLabelPrinterDriverUninstaller
    {
        Task<bool> UninstallObsoleteDymoLabelPrinterDriverAsync();
    }
}
