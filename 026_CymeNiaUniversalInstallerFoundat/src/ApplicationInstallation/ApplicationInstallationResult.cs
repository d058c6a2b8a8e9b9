namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    /// <summary>
    /// Outcome of one application installation.
    /// </summary>
    public enum ApplicationInstallationResult
    {
        Success,
        UserExit,
        Error
    }
}
