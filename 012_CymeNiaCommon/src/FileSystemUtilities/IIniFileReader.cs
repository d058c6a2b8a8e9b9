namespace CymeNia.Common.FileSystemUtilities
{
    public interface IIniFileReader
    {
        /// <summary>
        /// Returns null when the file, the section or the key is absent.
        /// </summary>
        string ReadValue(string iniFilePath, string section, string key);
    }
}
