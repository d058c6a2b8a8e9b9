/*
 * Stages of one uninstall, from preparation to failure or completion.
 */
namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    public enum UninstallationState
    {
        Preparing,
        Uninstalling,
        Failed,
        Completed
    }
}
