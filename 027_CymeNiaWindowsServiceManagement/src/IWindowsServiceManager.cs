namespace CymeNia.WindowsServiceManagement
{
    using System.Threading.Tasks;

    /// <summary>
    /// Describes Windows Service management operations
    /// </summary>
    public interface IWindowsServiceManager
    {
        /// <summary>
        /// Queries if a service has been already installed
        /// </summary>
        /// <param name="serviceName">The service name</param>
        /// <returns>True if the service is installed, otherwise false</returns>
        bool CheckIfServiceIsInstalled(string serviceName);

        /// <summary>
        /// A method to retrieve the current state of a service
        /// </summary>
        /// <param name="serviceName">The service name</param>
        /// <returns>The current state of the service</returns>
        WindowsServiceStatus GetWindowsServiceState(string serviceName);

        /// <summary>
        /// Installs a Windows service from the given executable path
        /// </summary>
        /// <returns>The outcome of the installation</returns>
        /// <remarks>
        /// This method will fail if the process does not have enough privileges.
        /// </remarks>
        Task<WindowsServiceInstallationStatus> InstallServiceAsync(string serviceExecutablePath);

        /// <summary>
        /// Returns true when the service was removed or was not installed.
        /// </summary>
        Task<bool> UninstallServiceAsync(string serviceExecutablePath);

        /// <summary>
        /// Returns true once the service reports Running; failures give false rather than throwing.
        /// </summary>
        Task<bool> StartServiceAsync(string serviceName);

        /// <summary>
        /// Returns true once the service reports Stopped; failures give false rather than throwing.
        /// </summary>
        Task<bool> StopServiceAsync(string serviceName);
    }
}
