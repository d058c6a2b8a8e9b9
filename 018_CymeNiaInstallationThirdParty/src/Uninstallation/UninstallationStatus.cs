/*
 * Final outcome of an uninstall: success or failure only.
 */
namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    public enum UninstallationStatus
    {
        Succeeded,
        Failed
    }
}
