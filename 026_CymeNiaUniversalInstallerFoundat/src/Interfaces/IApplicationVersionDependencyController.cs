/*
 * One version's dependency on another application, bounded by minimum and maximum versions, with
 * checks whether it can and whether it should be installed.
 */
namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationVersionDependencyController
    {
        IApplicationController DependsOnApplication { get; }

        IApplicationVersionController MinDependencyVersion { get; }

        IApplicationVersionController MaxDependencyVersion { get; }

        bool CheckIfCanBeInstalled();

        bool CheckIfShouldBeInstalled();
    }
}
