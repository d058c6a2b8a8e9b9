namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    /// <summary>
    /// Receives the arguments of a later launch of the program.
    /// </summary>
    public interface IInstallationRequestAware
    {
        bool OnNewRequestReceived(string[] args);
    }
}
