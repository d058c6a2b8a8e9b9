namespace CymeNia.Common.SystemUtilities
{
    public interface IUpgradeCodeInfoViewer
    {
        /// <summary>
        /// The version of the installed product of that upgrade code; null when none is installed.
        /// </summary>
        string GetProductVersion(string upgradeCode);
    }
}
