/*
 * Turns a third-party value into a driver view model. It resolves the display name, asks the
 * installation service whether the device is installed, and then picks the view model type. The
 * two ID card scanner members get a DriverWithToolTipViewModel with their device image. Every
 * other member gets a plain DriverViewModel. Values without a display-name mapping throw before
 * the service is queried.
 */
using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using System;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories
{
    /// <summary>
    /// Builds driver view models for single third-party devices.
    /// </summary>
    [UsedImplicitly]
    public class DriverViewModelFactory : IDriverViewModelFactory
    {
        /// <summary>
        /// Supplies the installed check, which is made once per CreateFrom call; the resulting flag
        /// is fixed in the view model afterwards.
        /// </summary>
        private readonly IThirdPartyInstallationService _thirdPartyInstallationService;

        public DriverViewModelFactory(IThirdPartyInstallationService thirdPartyInstallationService)
        {
            _thirdPartyInstallationService = thirdPartyInstallationService;
        }

        public DriverViewModel CreateFrom(ThirdParties thirdParty)
        {
            // Resolved first, so an unmapped value throws before any installation query is made.
            string displayName = GetDisplayName(thirdParty);
            bool isInstalled = _thirdPartyInstallationService.CheckIfThirdPartyInstalled(thirdParty);

            // Only these two members carry a device image; every other mapped value falls through
            // to the plain view model.
            switch (thirdParty)
            {
                case ThirdParties.AmbirDs687IdCardScanner:
                    return new DriverWithToolTipViewModel(thirdParty, displayName, DeviceImages.Ds687IdCardScannerImageUri, isInstalled);

                case ThirdParties.AmbirDs687ixIdCardScanner:
                    return new DriverWithToolTipViewModel(thirdParty, displayName, DeviceImages.Ds687IxIdCardScannerImageUri, isInstalled);

                default:
                    return new DriverViewModel(thirdParty, displayName, isInstalled);
            }
        }

        /// <summary>
        /// The two scanner members map to model names, which are not keys in DriverSorting's table.
        /// The other six map to category names, all of which are keys there.
        /// </summary>
        private string GetDisplayName(ThirdParties thirdParty)
        {
            switch (thirdParty)
            {
                case ThirdParties.AmbirDs687IdCardScanner:
                    return UniversalInstallerResources.AmbirDs687ModelName;

                case ThirdParties.AmbirDs687ixIdCardScanner:
                    return UniversalInstallerResources.AmbirDs687ixModelName;

                case ThirdParties.DigitalPersonaFingerprint:
                    return UniversalInstallerResources.FingerprintReader;

                case ThirdParties.DymoLabelPrinter:
                    return UniversalInstallerResources.LabelPrinter;

                case ThirdParties.EpsonReceiptPrinter:
                    return UniversalInstallerResources.ReceiptPrinter;

                case ThirdParties.MotorolaCoreScanner:
                    return UniversalInstallerResources.BarcodeScanner;

                case ThirdParties.SignaturePad:
                    return UniversalInstallerResources.SignaturePad;

                case ThirdParties.Way2CallDialer:
                    return UniversalInstallerResources.AutoDialer;

                default:
                    // Reports the offending value itself, which is also what CreateFrom surfaces
                    // for any unmapped ThirdParties member.
                    throw new ArgumentOutOfRangeException(nameof(thirdParty), thirdParty, null);
            }
        }
    }
}
