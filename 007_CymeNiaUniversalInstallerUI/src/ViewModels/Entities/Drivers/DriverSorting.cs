/*
 * Orders drivers by a fixed table from display name to slot index. Each driver is dropped into its
 * slot in an array, and empty slots are filtered out, so the output follows the table rather than
 * the input order.
 */
using CymeNia.UniversalInstaller.Resources;
using System.Collections.Generic;
using System.Linq;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    public static class DriverSorting
    {
        private static readonly IDictionary<string, int> DriverToOrder = new Dictionary<string, int>
        {
            { UniversalInstallerResources.AutoDialer, 0},
            { UniversalInstallerResources.BarcodeScanner, 1},
            { UniversalInstallerResources.FingerprintReader, 2},
            { UniversalInstallerResources.IdCardScanner, 3},
            { UniversalInstallerResources.LabelPrinter, 4},
            { UniversalInstallerResources.ReceiptPrinter, 5},
            { UniversalInstallerResources.SignaturePad, 6}
        };

        public static IEnumerable<DriverViewModelBase> Apply(IEnumerable<DriverViewModelBase> drivers)
        {
            DriverViewModelBase[] result = new DriverViewModelBase[DriverToOrder.Count];

            foreach (var driver in drivers)
            {
                // A display name missing from the table throws KeyNotFoundException. Two drivers
                // sharing a name land in the same slot, and only the later one survives.
                int order = DriverToOrder[driver.DisplayName];
                result[order] = driver;
            }

            // Lazily skips the slots no driver filled, e.g. three drivers yield a three-item
            // sequence from the seven-slot array.
            return result.Where(d => d != null);
        }
    }
}
