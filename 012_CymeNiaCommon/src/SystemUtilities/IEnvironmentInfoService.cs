/*
 * Declares read-only facts about the running application, the operating system, the machine,
 * standard folders, the current local and UTC time, and the bitness of the process and the system.
 * EnvironmentInfoService supplies them from Environment, the entry assembly and the registry.
 */
using System;

namespace CymeNia.Common.SystemUtilities
{
    public interface IEnvironmentInfoService
    {
        Version ApplicationVersion { get; }

        string ApplicationPath { get; }

        OperatingSystem OperatingSystem { get; }

        string OperatingSystemFullName { get; }

        string MachineName { get; }

        string MachineManufacturer { get; }

        string MachineModel { get; }

        string ProgramFilesDirectory { get; }

        /// <summary>
        /// The Start menu's Programs folder.
        /// </summary>
        string ProgramsDirectory { get; }

        string SystemDirectory { get; }

        string SystemX86Directory { get; }

        string CommonApplicationDataDirectory { get; }

        string ApplicationDataLocalDirectory { get; }

        DateTime CurrentDateTime { get; }

        DateTime CurrentUtcDateTime { get; }

        /// <summary>
        /// A 32-bit process can run on a 64-bit system, so this flag and Is64BitProcess can differ.
        /// </summary>
        bool Is64BitOperatingSystem { get; }

        bool Is64BitProcess { get; }

        bool IsTabletDevice { get; }
    }
}
