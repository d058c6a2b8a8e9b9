/*
 * Declares a contract exposing a single parameterless Upgrade operation.
 */
namespace CymeNia.Common
{
    public interface IConfigurationUpdatable
    {
        void Upgrade();
    }
}
