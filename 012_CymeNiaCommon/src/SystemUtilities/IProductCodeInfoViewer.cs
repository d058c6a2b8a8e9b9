namespace CymeNia.Common.SystemUtilities
{
    public interface IProductCodeInfoViewer
    {
        /// <summary>
        /// Finds an installed Windows Installer product by its name, and by its version when one is
        /// given; code and version are null when none is installed.
        /// </summary>
        ProductInfo GetProductInfo(string productName, string productVersion = null);
    }
}
