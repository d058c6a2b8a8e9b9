namespace CymeNia.UniversalInstaller.Foundation.SoftwareManagement
{
    /// <summary>
    /// Pages that a command-line request can open.
    /// </summary>
    public enum SoftwareManagementPage
    {
        UninstallDrivers,
        UninstallConnector,
        InstallDrivers
    }
}
