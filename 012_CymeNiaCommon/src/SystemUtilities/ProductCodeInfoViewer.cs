/*
 * Walks the installed Windows Installer products in order through msi.dll, reading each product's
 * name and version string. It returns the code and the parsed version of the first product that
 * matches, or two nulls when none does.
 */
using System;
using System.Text;
using CymeNia.Common.Annotations;
using static CymeNia.Common.SystemUtilities.WindowsInstallerNativeMethods;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class ProductCodeInfoViewer : IProductCodeInfoViewer
    {
        public ProductInfo GetProductInfo(string productName, string productVersion = null)
        {
            var productCode = new StringBuilder(ProductCodeLength);
            for (var productIndex = 0; MsiEnumProducts(productIndex, productCode) == ErrorSuccess; productIndex++)
            {
                var code = productCode.ToString();
                var version = GetProductProperty(code, VersionStringProperty);
                // Both comparisons are exact and case-sensitive, so a version of "1.2.0" does not
                // match a requested "1.2".
                if (GetProductProperty(code, ProductNameProperty) == productName &&
                    (productVersion == null || version == productVersion))
                {
                    // A version string that does not parse gives a null version but keeps the
                    // product code.
                    return new ProductInfo(code, Version.TryParse(version, out var parsedVersion) ? parsedVersion : null);
                }
            }

            return new ProductInfo(null, null);
        }
    }
}
