namespace CymeNia.Common.SystemUtilities
{
    public interface IProductCodeInfoViewer
    {
        /// <summary>
        /// Finds an installed Windows Installer product by its name; null when none is installed.
        /// </summary>
        ProductInfo GetProductInfo(string productName, string productVersion = null);
    }
}
