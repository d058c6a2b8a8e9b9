namespace CymeNia.Common.RegistryManagement
{
    /// <summary>
    /// Default is the current user's hive, the per-user fallback of a machine-wide lookup.
    /// </summary>
    public enum RegistryHive
    {
        Default,
        LocalMachine,
        CurrentUser
    }
}
