/*
 * Looks up the first product related to an upgrade code through msi.dll and reads that product's
 * version string.
 */
using System.Text;
using CymeNia.Common.Annotations;
using static CymeNia.Common.SystemUtilities.WindowsInstallerNativeMethods;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class UpgradeCodeInfoViewer : IUpgradeCodeInfoViewer
    {
        /// <summary>
        /// The first related product's version.
        /// </summary>
        public string GetProductVersion(string upgradeCode)
        {
            var productCode = new StringBuilder(ProductCodeLength);
            // Only index 0 is requested; any failure, such as there being no related product,
            // gives null.
            if (MsiEnumRelatedProducts(upgradeCode, 0, 0, productCode) != ErrorSuccess)
            {
                return null;
            }

            return GetProductProperty(productCode.ToString(), VersionStringProperty);
        }
    }
}
