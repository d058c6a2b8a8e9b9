/*
 * Per-package hooks: adjust the downloaded file path and start arguments, then delete temporary
 * files.
 */
namespace CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors
{
    public interface IInstallerBehavior
    {
        string PrepareDownloadedFile(string filepath);

        string PrepareArguments(string startProcessArguments);

        void RemoveTemporaryFiles();
    }
}
