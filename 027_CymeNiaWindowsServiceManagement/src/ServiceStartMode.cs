/*
 * Lists service start modes with fixed integer values, giving delayed automatic start its own
 * value.
 */
namespace CymeNia.WindowsServiceManagement
{
    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        AutomaticDelayed = 3,
        Manual = 4,
        Disabled = 5
    }
}
