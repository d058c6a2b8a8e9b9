/*
 * Binds the Unicode msi.dll calls that enumerate products and read their properties, and wraps the
 * property read so that callers get either a string or null.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace CymeNia.Common.SystemUtilities
{
    /// <summary>
    /// The Windows Installer calls (msi.dll) that the product viewers need.
    /// </summary>
    internal static class WindowsInstallerNativeMethods
    {
        public const int ErrorSuccess = 0;
        /// <summary>
        /// A braced GUID is 38 characters, plus one for the terminating null.
        /// </summary>
        public const int ProductCodeLength = 39;
        public const string ProductNameProperty = "ProductName";
        public const string VersionStringProperty = "VersionString";

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        public static extern int MsiEnumProducts(int productIndex, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        public static extern int MsiEnumRelatedProducts(string upgradeCode, int reserved, int productIndex, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string productCode, string property, StringBuilder value, ref int valueLength);

        public static string GetProductProperty(string productCode, string property)
        {
            var length = 0;
            var value = new StringBuilder();
            // The first call only learns the length needed, counted in characters without the
            // terminator; its return code is not checked.
            MsiGetProductInfo(productCode, property, value, ref length);
            // Adds room for the terminator: a version of "1.2.3" reports 5 and gets a 6-character
            // buffer.
            length += 1;
            value = new StringBuilder(length);

            return MsiGetProductInfo(productCode, property, value, ref length) == ErrorSuccess ? value.ToString() : null;
        }
    }
}
