/*
 * Starts one application and returns a bool outcome.
 */
namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationLauncher
    {
        bool LaunchApplication();
    }
}
