/*
 * Gathers facts about the running application, the operating system and the machine behind one
 * interface. Most of them come straight from Environment and the entry assembly. Three are string
 * values read from the local machine registry through the injected registry editor, and the tablet
 * check calls GetSystemMetrics. Every property is computed again on each read, and nothing is
 * cached.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CymeNia.Common.Annotations;
using CymeNia.Common.RegistryManagement;

namespace CymeNia.Common.SystemUtilities
{
    /// <summary>
    /// Reads the process, the framework's special folders, and the registry for what Windows
    /// keeps there: the product name of the system and the BIOS maker and model.
    /// </summary>
    [UsedImplicitly]
    public class EnvironmentInfoService : IEnvironmentInfoService
    {
        #region Constants

        private const string WindowsVersionRegistryKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string BiosRegistryKey = @"HARDWARE\DESCRIPTION\System\BIOS";
        /// <summary>
        /// Metric index for GetSystemMetrics; a nonzero answer is taken to mean a tablet device.
        /// </summary>
        private const int SmTabletPc = 86;

        #endregion

        #region Fields

        private readonly IRegistryEditor _registryEditor;

        #endregion

        #region Constructors

        /// <summary>
        /// The registry editor is used only by the three registry-backed properties.
        /// </summary>
        public EnvironmentInfoService(IRegistryEditor registryEditor)
        {
            _registryEditor = registryEditor;
        }

        #endregion

        #region Properties

        public Version ApplicationVersion => ApplicationAssembly.GetName().Version;

        public string ApplicationPath => ApplicationAssembly.Location;

        public OperatingSystem OperatingSystem => Environment.OSVersion;

        /// <summary>
        /// Falls back to the framework's version string when the value is missing, because the
        /// registry editor returns null in that case.
        /// </summary>
        public string OperatingSystemFullName =>
            _registryEditor.GetRegistryValue<string>(WindowsVersionRegistryKey, "ProductName") ?? Environment.OSVersion.VersionString;

        public string MachineName => Environment.MachineName;

        /// <summary>
        /// Null when the BIOS key or the value is absent; there is no fallback.
        /// </summary>
        public string MachineManufacturer => _registryEditor.GetRegistryValue<string>(BiosRegistryKey, "SystemManufacturer");

        public string MachineModel => _registryEditor.GetRegistryValue<string>(BiosRegistryKey, "SystemProductName");

        public string ProgramFilesDirectory => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

        public string ProgramsDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Programs);

        public string SystemDirectory => Environment.GetFolderPath(Environment.SpecialFolder.System);

        public string SystemX86Directory => Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);

        public string CommonApplicationDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public string ApplicationDataLocalDirectory => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public DateTime CurrentDateTime => DateTime.Now;

        public DateTime CurrentUtcDateTime => DateTime.UtcNow;

        public bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

        public bool Is64BitProcess => Environment.Is64BitProcess;

        public bool IsTabletDevice => GetSystemMetrics(SmTabletPc) != 0;

        /// <summary>
        /// GetEntryAssembly is null when the process was not started from a managed executable, so
        /// this library's assembly is used instead.
        /// </summary>
        private static Assembly ApplicationAssembly => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        #endregion

        #region Native Methods

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        #endregion
    }
}
