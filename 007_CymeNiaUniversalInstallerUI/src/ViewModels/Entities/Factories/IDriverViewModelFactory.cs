/*
 * Builds the DriverViewModel shown for a given ThirdParties value, keeping its construction out of
 * callers.
 */
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories
{
    public interface IDriverViewModelFactory
    {
        DriverViewModel CreateFrom(ThirdParties thirdParty);
    }
}
