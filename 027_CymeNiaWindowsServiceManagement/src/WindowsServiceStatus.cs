/*
 * Two-state result of GetWindowsServiceState; pending and paused states are folded into it.
 */
namespace CymeNia.WindowsServiceManagement
{
    public enum WindowsServiceStatus
    {
        Running = 0,

        Stopped = 1,
    }
}
