/*
 * Outcome values returned by the install operations of both managers.
 */
namespace CymeNia.WindowsServiceManagement
{
    public enum WindowsServiceInstallationStatus
    {
        Failed = 0,

        SuccessfullyInstalled = 1,

        AlreadyInstalled = 2,
    }
}
