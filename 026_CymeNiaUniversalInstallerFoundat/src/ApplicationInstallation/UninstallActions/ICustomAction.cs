namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.UninstallActions
{
    /// <summary>
    /// A step run before an uninstall; Revert undoes it when the uninstall fails.
    /// </summary>
    public interface ICustomAction
    {
        void Execute();

        void Revert();
    }
}
