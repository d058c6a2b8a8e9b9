/*
 * Gives the icon of a domain Application as raw bytes.
 */
using CymeNia.UniversalInstaller.DomainModel.Entities;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationIconProvider
    {
        byte[] GetIcon(Application application);
    }
}
