/*
 * Adds to the application listing a lookup of the available ApplicationVersion for a domain
 * Application.
 */
using CymeNia.UniversalInstaller.DomainModel.Entities;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IInternalApplicationService: IApplicationService
    {
        ApplicationVersion GetAvailableApplicationVersion(Application application);
    }
}
