/*
 * Stages of one installation, from preparation to failure or completion.
 */
namespace CymeNia.Installation.ThirdParty.Installation
{
    public enum InstallationState
    {
        Preparing,
        Downloading,
        Installing,
        Failed,
        Completed
    }
}
