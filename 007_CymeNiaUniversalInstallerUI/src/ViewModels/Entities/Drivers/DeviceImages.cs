/*
 * WPF pack URIs for device images held in the CymeNia.Resources assembly; being consts, their
 * values are compiled into each calling assembly.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public static class DeviceImages
    {
        public const string Ds687IdCardScannerImageUri = "pack://application:,,,/CymeNia.Resources;component/Images/DS687IdCardScanner_184x96.png";
        public const string Ds687IxIdCardScannerImageUri = "pack://application:,,,/CymeNia.Resources;component/Images/DS687ixIdCardScanner_184x79.png";
    }
}
