/*
 * Exposes a single parameterless Restart operation.
 */
namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IUniversalInstallerTroubleshootingService
    {
        void Restart();
    }
}
