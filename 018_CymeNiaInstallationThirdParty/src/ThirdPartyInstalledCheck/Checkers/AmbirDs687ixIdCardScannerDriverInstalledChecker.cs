/*
 * Reports the 687ix driver as installed when the product found by its display name has a version
 * of at least 1.15.604, and treats a missing version as not installed.
 */
using System;
using CymeNia.Common.SystemUtilities;

namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    internal sealed class AmbirDs687ixIdCardScannerDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        /// <summary>
        /// ProductName from Control Panel\Programs\Programs and Features
        /// </summary>
        private const string ProductName = "Ambir ImageScan Pro 687ix";

        private readonly IProductCodeInfoViewer _productCodeInfoViewer;

        public AmbirDs687ixIdCardScannerDriverInstalledChecker(IProductCodeInfoViewer productCodeInfoViewer)
        {
            _productCodeInfoViewer = productCodeInfoViewer;
        }

        public bool CheckIfThirdPartyInstalled()
        {
            // ProductVersion is already a Version, so unlike the upgrade-code checkers there is no
            // string to parse.
            var actualVersion = _productCodeInfoViewer.GetProductInfo(ProductName, null).ProductVersion;
            if (actualVersion == null)
            {
                return false;
            }

            // For example, 1.15.603 fails and 1.16.0 passes.
            return actualVersion >= new Version(1, 15, 604);
        }
    }
}
