using System;
using System.Diagnostics.CodeAnalysis;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Installation.Checkers
{
    /// <summary>
    /// An implementation of <see cref="IEpsonReceiptPrinterDriverInstalledChecker"/> that uses the registry to check.
    /// </summary>
    [UsedImplicitly]
    public class EpsonReceiptPrinterDriverInstalledChecker : IEpsonReceiptPrinterDriverInstalledChecker
    {
        #region Properties

        /// <summary>
        /// The driver counts as installed only when this uninstall entry exists under the local
        /// machine hive and its DisplayVersion is at least the minimum version.
        /// </summary>
        private const string EpsonReceiptDriverRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EPSON Advanced Printer Driver 5 For TM-T20";
        private const string EpsonReceiptDriverRegistryName = "DisplayVersion";
        /// <summary>
        /// Version comparison is by component, so 5.7 and 5.10 both pass while 5.6 fails.
        /// </summary>
        private static readonly Version MinimumVersion = new Version(5, 7);

        private readonly IRegistryEditor _registryEditor;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EpsonReceiptPrinterDriverInstalledChecker"/> class.
        /// </summary>
        /// <param name="registryEditor">The registry editor.</param>
        public EpsonReceiptPrinterDriverInstalledChecker(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Checks if the Epson Receipt Printer Driver is installed.
        /// </summary>
        /// <returns>
        /// True when installed
        /// false when not
        /// </returns>
        [SuppressMessage("Sonar", "LongVariable", Justification = "Same as above")]
        public bool CheckIfEpsonReceiptPrinterDriverInstalled()
        {
            // The final false argument is passed through to the registry editor unchanged; the
            // value is read as a string and parsed below.
            string versionString = _registryEditor.GetRegistryValue<string>(
                EpsonReceiptDriverRegistryKey, EpsonReceiptDriverRegistryName,
                RegistryHive.LocalMachine, false);

            // A missing key or empty value is treated as not installed rather than an error.
            if (string.IsNullOrEmpty(versionString))
            {
                return false;
            }

            // A value that is not a dotted version string also counts as not installed instead of
            // throwing.
            if (!Version.TryParse(versionString, out Version version))
            {
                return false;
            }

            return version >= MinimumVersion;
        }
        #endregion
    }
}
