/*
 * Lists three recovery actions, numbered implicitly from zero in declaration order.
 */
namespace CymeNia.WindowsServiceManagement
{
    public enum WindowsServiceRecoveryOptions
    {
        Run,
        Restart,
        Reboot
    }
}
