/*
 * Performs service install, uninstall, start and stop by launching a helper executable with an
 * elevation request, instead of acting in-process; the status queries stay those of the base
 * class. Each public override passes a switch and its argument to ExecuteManagerAsync, which
 * starts the helper and awaits its exit code. The override then casts that code to a status enum
 * for its operation. A null result, meaning the launch failed or was refused, or an exit code of
 * -1 counts as failure before any cast happens.
 */
namespace CymeNia.WindowsServiceManagement
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using Utility.Common;

    public class AdminPrivilegeWindowsServiceManager : WindowsServiceManager
    {
        /// <summary>
        /// Relative to the entry assembly's folder; ResolveAbsolutePath turns it into a full path
        /// before every launch.
        /// </summary>
        private const string UtilityAppName = @"WindowsServiceManagementUtility\CymeNia.WindowsServiceManagement.Utility.exe";

        /// <summary>
        /// Every override checks for this exit code before casting, so it never reaches the status
        /// enum switches.
        /// </summary>
        private const int UnsuccessfulExitCode = -1;

        public override async Task<WindowsServiceInstallationStatus> InstallServiceAsync(string serviceExecutablePath)
        {
            // The helper receives "-i" and the executable path; the awaited value is the helper's
            // exit code, or null when it could not be launched.
            var exitCode = await ExecuteManagerAsync("-i", serviceExecutablePath);
            if ((exitCode == null) || (exitCode.Value == UnsuccessfulExitCode))
            {
                return WindowsServiceInstallationStatus.Failed;
            }

            // Any other exit code is read as a WindowsServiceInstallationStatusCode; a value with
            // no matching case falls to the default branch and throws instead of returning a
            // status.
            var windowsServiceInstallationStatusCode = (WindowsServiceInstallationStatusCode)exitCode.Value;
            switch (windowsServiceInstallationStatusCode)
            {
                case WindowsServiceInstallationStatusCode.Failed:
                    {
                        return WindowsServiceInstallationStatus.Failed;
                    }

                case WindowsServiceInstallationStatusCode.SuccessfullyInstalled:
                    {
                        return WindowsServiceInstallationStatus.SuccessfullyInstalled;
                    }

                case WindowsServiceInstallationStatusCode.AlreadyInstalled:
                    {
                        return WindowsServiceInstallationStatus.AlreadyInstalled;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(windowsServiceInstallationStatusCode));
                    }
            }
        }

        public override async Task<bool> UninstallServiceAsync(string serviceExecutablePath)
        {
            // Same protocol as installation, with the "-u" switch; the helper's code maps only to
            // true or false.
            var exitCode = await ExecuteManagerAsync("-u", serviceExecutablePath);

            if ((exitCode == null) || (exitCode.Value == UnsuccessfulExitCode))
            {
                return false;
            }

            var windowsServiceUninstallationStatusCode = (WindowsServiceUninstallationStatusCode)exitCode.Value;
            switch (windowsServiceUninstallationStatusCode)
            {
                case WindowsServiceUninstallationStatusCode.Failed:
                {
                    return false;
                }

                case WindowsServiceUninstallationStatusCode.Succeed:
                {
                    return true;
                }

                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(windowsServiceUninstallationStatusCode));
                }
            }
        }

        public override async Task<bool> StartServiceAsync(string serviceName)
        {
            // Here the argument passed to the helper is a service name rather than an executable
            // path.
            var exitCode = await ExecuteManagerAsync("-start", serviceName);

            if ((exitCode == null) || (exitCode.Value == UnsuccessfulExitCode))
            {
                return false;
            }

            var windowsServiceStartStatusCode = (WindowsServiceStartStatusCode)exitCode.Value;
            switch (windowsServiceStartStatusCode)
            {
                case WindowsServiceStartStatusCode.Failed:
                {
                    return false;
                }

                case WindowsServiceStartStatusCode.Succeed:
                {
                    return true;
                }

                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(windowsServiceStartStatusCode));
                }
            }
        }

        public override async Task<bool> StopServiceAsync(string serviceName)
        {
            var exitCode = await ExecuteManagerAsync("-stop", serviceName);

            if ((exitCode == null) || (exitCode.Value == UnsuccessfulExitCode))
            {
                return false;
            }

            // A code other than Failed or Succeed throws from the default branch.
            var windowsServiceStopStatusCode = (WindowsServiceStopStatusCode)exitCode.Value;
            switch (windowsServiceStopStatusCode)
            {
                case WindowsServiceStopStatusCode.Failed:
                {
                    return false;
                }

                case WindowsServiceStopStatusCode.Succeed:
                {
                    return true;
                }

                default:
                {
                    throw new ArgumentOutOfRangeException("windowsServiceSopStatusCode");
                }
            }
        }

        /// <summary>
        /// Runs the helper with the given arguments and resolves to its exit code, or to null when
        /// the process did not start or elevation was declined. Completion comes from the Exited
        /// event, not from blocking on the process.
        /// </summary>
        private static async Task<int?> ExecuteManagerAsync(params string[] args)
        {
            var utilityAppPath = ResolveAbsolutePath(UtilityAppName);

            // Verb "runas" asks the shell to launch the helper elevated. Each argument is wrapped
            // in double quotes and the results are joined with spaces, so ("-i", @"C:\My
            // Svc\a.exe") becomes "-i" "C:\My Svc\a.exe" and a path with spaces stays one
            // argument.
            var startInfo = new ProcessStartInfo
            {
                FileName = utilityAppPath,
                Verb = "runas",
                Arguments = string.Join(" ", args.Select(a => $"\"{a}\"")),
            };

            // EnableRaisingEvents must be set before Start, otherwise Exited is not raised and the
            // awaited task would not complete.
            var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };

            var tcs = new TaskCompletionSource<int>();
            process.Exited += (sender, e) =>
            {
                // ExitCode is read before Dispose because the process object cannot be queried
                // after disposal; this handler is what disposes the process.
                tcs.SetResult(process.ExitCode);
                process.Dispose();
            };

            try
            {
                // When Start returns false or throws, the method returns null without awaiting
                // tcs, whose task is then never completed.
                if (!process.Start())
                {
                    return null;
                }
            }
            catch (Win32Exception)
            {
                // The user refusing to allow privileges elevation.
                return null;
            }

            return await tcs.Task;
        }

        private static string ResolveAbsolutePath(string relativePath)
        {
            // A rooted path is used as is; otherwise it is combined with the entry assembly's
            // directory, e.g. an entry assembly at C:\App\host.exe yields
            // C:\App\WindowsServiceManagementUtility\CymeNia.WindowsServiceManagement.Utility.exe.
            return Path.IsPathRooted(relativePath)
                       ? relativePath
                       : Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), relativePath);
        }
    }
}
