/*
 * Declares a separate contract with the same parameterless Upgrade operation.
 */
namespace CymeNia.Common
{
    public interface IConfigurationUpdater
    {
        void Upgrade();
    }
}
