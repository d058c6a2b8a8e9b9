/*
 * Adds an Initialize step to the HockeyApp exception description loader contract.
 */
using CymeNia.HockeyApp.DescriptionLoaders;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IUniversalInstallerHockeyAppExceptionDescriptionLoader : IHockeyAppExceptionDescriptionLoader
    {
        void Initialize();
    }
}
