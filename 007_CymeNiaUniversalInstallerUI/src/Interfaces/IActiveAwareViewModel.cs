/*
 * Lets a view model react to becoming active or inactive.
 */
namespace CymeNia.UniversalInstaller.UI.Interfaces
{
    public interface IActiveAwareViewModel
    {
        void InitializeOrRestore();
        void Suspend();
    }
}
