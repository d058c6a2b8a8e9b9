/*
 * Immutable pair of a Windows Installer product code and its version; both are null when no
 * matching product was found.
 */
using System;

namespace CymeNia.Common.SystemUtilities
{
    public sealed class ProductInfo
    {
        public string ProductCode { get; }

        public Version ProductVersion { get; }

        public ProductInfo(string productCode, Version productVersion)
        {
            ProductCode = productCode;
            ProductVersion = productVersion;
        }
    }
}
