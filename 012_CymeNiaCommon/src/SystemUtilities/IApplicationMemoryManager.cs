/*
 * Declares one call that returns memory information about the current application.
 */
namespace CymeNia.Common.SystemUtilities
{
    public interface IApplicationMemoryManager
    {
        ApplicationMemoryInfo GetCurrentApplicationMemoryInfo();
    }
}
