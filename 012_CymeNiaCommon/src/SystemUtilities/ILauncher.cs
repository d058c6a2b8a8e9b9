/*
 * Declares starting files, URIs and processes with or without elevation, either waiting for the
 * exit code or not, and checking whether a process with a given name is running. Launcher
 * implements it on System.Diagnostics.Process.
 */
using System;
using CymeNia.Common.SystemUtilities.FileExecution;

namespace CymeNia.Common.SystemUtilities
{
    public interface ILauncher
    {
        bool LaunchFile(string path, string arguments, bool runAsAdmin, bool useShellExecute);

        bool LaunchFile(string path, Action<int> onExited, string arguments, bool runAsAdmin, bool useShellExecute);

        bool LaunchAsNonAdmin(string path);

        void LaunchUri(Uri uri);

        /// <summary>
        /// Returns the exit code when the process is waited for, otherwise null.
        /// </summary>
        int? ExecuteFile(string path, string args, bool isAsynchronously, bool shouldWaitForExit, bool inheritConsole);

        FileExecutionResult ExecuteFile(string path, FileExecutionOptions fileExecutionOptions);

        bool CheckIfLaunched(string processName);
    }
}
