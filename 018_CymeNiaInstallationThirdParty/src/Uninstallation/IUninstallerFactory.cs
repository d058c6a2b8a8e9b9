/*
 * Creates the uninstaller for a given third party.
 */
namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    public interface IUninstallerFactory
    {
        IUninstaller Create(ThirdParties thirdParty);
    }
}
