/*
 * The two states an application installation can be in.
 */
namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    public enum ApplicationInstallationState
    {
        Downloading,
        Installing
    }
}
