/*
 * Declares one parameterless call, DisableErrorReporting, that returns nothing.
 */
namespace CymeNia.Common.SystemUtilities
{
    public interface IWindowsErrorReportingManager
    {
        void DisableErrorReporting();
    }
}
