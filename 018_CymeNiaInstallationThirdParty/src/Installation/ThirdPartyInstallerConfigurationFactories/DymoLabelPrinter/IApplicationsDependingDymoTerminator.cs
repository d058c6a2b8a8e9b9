/*
 * Closes running programs that would block the label printer driver update.
 */
namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    public interface IApplicationsDependingDymoTerminator
    {
        void Terminate();
    }
}
