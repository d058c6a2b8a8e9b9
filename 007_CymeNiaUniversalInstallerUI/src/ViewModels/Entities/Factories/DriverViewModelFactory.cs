using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Resources;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers;
using System;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Factories
{
    /// <summary>
    /// Builds driver view models for single third-party devices; group values are rejected by
    /// GetDisplayName.
    /// </summary>
    [UsedImplicitly]
    public class DriverViewModelFactory : IDriverViewModelFactory
    {
        private readonly IThirdPartyInstallationService _thirdPartyInstallationService;

        public DriverViewModelFactory(IThirdPartyInstallationService thirdPartyInstallationService)
        {
            _thirdPartyInstallationService = thirdPartyInstallationService;
        }

        public DriverViewModel CreateFrom(ThirdParties thirdParty)
        {
            string displayName = GetDisplayName(thirdParty);
            // Installation state is queried once here and fixed for the life of the view model.
            bool isInstalled = _thirdPartyInstallationService.CheckIfThirdPartyInstalled(thirdParty);

            switch (thirdParty)
            {
                case ThirdParties.AmbirDs687:
                    // Both scanner models get a device image shown in a tooltip; all other devices
                    // use the plain view model.
                    return new DriverWithToolTipViewModel(thirdParty, displayName, "pack://application:,,,/CymeNia.Resources;component/Images/DS687IdCardScanner_184x96.png", isInstalled);

                case ThirdParties.AmbirDs687ix:
                    return new DriverWithToolTipViewModel(thirdParty, displayName, "pack://application:,,,/CymeNia.Resources;component/Images/DS687ixIdCardScanner_184x79.png", isInstalled);

                default:
                    return new DriverViewModel(thirdParty, displayName, isInstalled);
            }
        }

        private string GetDisplayName(ThirdParties thirdParty)
        {
            switch (thirdParty)
            {
                case ThirdParties.AmbirDs687:
                    return UniversalInstallerResources.AmbirDs687ModelName;

                case ThirdParties.AmbirDs687ix:
                    return UniversalInstallerResources.AmbirDs687ixModelName;

                case ThirdParties.FingerprintReader:
                    return UniversalInstallerResources.FingerprintReader;

                case ThirdParties.LabelPrinter:
                    return UniversalInstallerResources.LabelPrinter;

                case ThirdParties.ReceiptPrinter:
                    return UniversalInstallerResources.ReceiptPrinter;

                case ThirdParties.BarcodeScanner:
                    return UniversalInstallerResources.BarcodeScanner;

                case ThirdParties.SignaturePad:
                    return UniversalInstallerResources.SignaturePad;

                case ThirdParties.AutoDialer:
                    return UniversalInstallerResources.AutoDialer;

                // IdCardScanner and All have no single driver, so creating a view model for them
                // is an invalid operation rather than an unknown value.
                case ThirdParties.IdCardScanner:
                case ThirdParties.All:
                    throw new InvalidOperationException();

                default:
                    throw new ArgumentOutOfRangeException(nameof(thirdParty), thirdParty, null);
            }
        }
    }
}
