using System;
using System.IO;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.FileSystemUtilities
{
    /// <summary>
    /// Reads "key=value" lines under "[section]" headers; section and key names ignore case.
    /// </summary>
    [UsedImplicitly]
    public class IniFileReader : IIniFileReader
    {
        public string ReadValue(string iniFilePath, string section, string key)
        {
            if (!File.Exists(iniFilePath))
            {
                return null;
            }

            string currentSection = null;
            foreach (var rawLine in File.ReadAllLines(iniFilePath))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                var separatorIndex = line.IndexOf('=');
                if (separatorIndex > 0 &&
                    string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(line.Substring(0, separatorIndex).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separatorIndex + 1).Trim();
                }
            }

            return null;
        }
    }
}
