namespace CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation
{
    /// <summary>
    /// Outcome of the install or uninstall of one third party.
    /// </summary>
    public enum ThirdPartiesInstallationStatus
    {
        Successful,
        Failed
    }
}
