/*
 * A leaf driver that also carries a device picture, loaded into a BitmapImage from the given URI
 * string. Uri's string constructor throws on a null, malformed or relative string.
 */
using System;
using System.Windows.Media.Imaging;
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public sealed class DriverWithToolTipViewModel : DriverViewModel
    {
        public BitmapImage DeviceImage { get; }

        public DriverWithToolTipViewModel(ThirdParties thirdParty, string displayName, string deviceImageUri, bool isInstalled)
            : base(thirdParty, displayName, isInstalled)
        {
            DeviceImage = new BitmapImage(new Uri(deviceImageUri));
        }
    }
}
