/*
 * Creates the installer for a third party and UI mode.
 */
namespace CymeNia.Installation.ThirdParty.Installation
{
    public interface IInstallerFactory
    {
        IInstaller Create(ThirdParties thirdParty, InstallationUiMode installationUiMode = InstallationUiMode.Silent);
    }
}
