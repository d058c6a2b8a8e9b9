namespace CymeNia.UniversalInstaller.Foundation.AdminCredentialsManager
{
    /// <summary>
    /// Kind of the administrator account held by AdminCredentials; no code names a member yet.
    /// </summary>
    public enum AdminCredentialsType
    {
    }
}
