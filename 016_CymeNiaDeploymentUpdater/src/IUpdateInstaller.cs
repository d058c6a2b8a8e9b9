/*
 * Declares the call that starts an update installation and reports whether it began.
 */
namespace CymeNia.Deployment.Updater
{
    public interface IUpdateInstaller
    {
        /// <summary>
        /// True means the installer was launched, not that the installation succeeded.
        /// </summary>
        bool StartUpdateInstallation(
            string downloadsDirectory,
            string applicationName,
            string applicationRegistryKey,
            string updaterPath,
            string updaterArguments);
    }
}
