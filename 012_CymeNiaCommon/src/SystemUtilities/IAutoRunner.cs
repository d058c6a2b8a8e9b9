/*
 * Declares one call that takes an on or off flag and returns a bool.
 */
namespace CymeNia.Common.SystemUtilities
{
    public interface IAutoRunner
    {
        bool ConfigureAutoRun(bool isAutoRun);
    }
}
