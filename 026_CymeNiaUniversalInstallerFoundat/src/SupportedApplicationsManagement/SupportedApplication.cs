/*
 * The four application kinds; ApplicationIconProvider maps each one to its icon.
 */
namespace CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement
{
    public enum SupportedApplication
    {
        Connector,
        ConciergeLink,
        TimeTracker,
        KeyLink
    }
}
