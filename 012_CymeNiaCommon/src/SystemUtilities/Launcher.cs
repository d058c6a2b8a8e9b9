using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;
using CymeNia.Common.SystemUtilities.FileExecution;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class Launcher : ILauncher
    {
        #region Constants

        private const string RunAsAdminVerb = "runas";
        private const string ExplorerFileName = "explorer.exe";

        #endregion

        #region Methods

        public bool LaunchFile(string path, string arguments, bool runAsAdmin, bool useShellExecute)
        {
            return LaunchFile(path, null, arguments, runAsAdmin, useShellExecute);
        }

        /// <summary>
        /// False when the process could not be started, e.g. when the user declines elevation.
        /// onExited receives the exit code.
        /// </summary>
        public bool LaunchFile(string path, Action<int> onExited, string arguments, bool runAsAdmin, bool useShellExecute)
        {
            var startInfo = new ProcessStartInfo(path, arguments ?? string.Empty) { UseShellExecute = useShellExecute || runAsAdmin };
            if (runAsAdmin)
            {
                startInfo.Verb = RunAsAdminVerb;
            }

            try
            {
                var process = new Process { StartInfo = startInfo, EnableRaisingEvents = onExited != null };
                if (onExited != null)
                {
                    process.Exited += (sender, args) =>
                    {
                        onExited(process.ExitCode);
                        process.Dispose();
                    };
                }

                return process.Start();
            }
            catch (Win32Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not launch {path}.", ex);
                return false;
            }
        }

        /// <summary>
        /// The shell starts the file, so it runs with the user's own rights even when this process
        /// is elevated.
        /// </summary>
        public bool LaunchAsNonAdmin(string path)
        {
            return LaunchFile(ExplorerFileName, $"\"{path}\"", false, true);
        }

        public void LaunchUri(Uri uri)
        {
            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
        }

        /// <summary>
        /// isAsynchronously reads the process's output into the log as it comes; inheritConsole
        /// runs the process in this process's console instead of a window of its own. Returns the
        /// exit code when the process is waited for, otherwise null.
        /// </summary>
        public int? ExecuteFile(string path, string args, bool isAsynchronously, bool shouldWaitForExit, bool inheritConsole)
        {
            var startInfo = new ProcessStartInfo(path, args ?? string.Empty)
            {
                UseShellExecute = !(isAsynchronously || inheritConsole),
                CreateNoWindow = inheritConsole,
                RedirectStandardOutput = isAsynchronously,
                RedirectStandardError = isAsynchronously
            };

            using (var process = new Process { StartInfo = startInfo })
            {
                if (isAsynchronously)
                {
                    process.OutputDataReceived += OnProcessDataReceived;
                    process.ErrorDataReceived += OnProcessDataReceived;
                }

                process.Start();
                if (isAsynchronously)
                {
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                }

                if (!shouldWaitForExit)
                {
                    return null;
                }

                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// A relative path is taken from the application's folder. Waits for the process to exit.
        /// </summary>
        public FileExecutionResult ExecuteFile(string path, FileExecutionOptions fileExecutionOptions)
        {
            var filePath = fileExecutionOptions.IsAbsolutePath ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            var startInfo = new ProcessStartInfo(filePath, fileExecutionOptions.Arguments ?? string.Empty)
            {
                UseShellExecute = fileExecutionOptions.RunAsAdmin,
                Verb = fileExecutionOptions.RunAsAdmin ? RunAsAdminVerb : string.Empty
            };

            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return new FileExecutionResult(process.ExitCode);
            }
        }

        public bool CheckIfLaunched(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        private static void OnProcessDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LoggerContext.Current.LogTrace(e.Data);
            }
        }

        #endregion
    }
}
