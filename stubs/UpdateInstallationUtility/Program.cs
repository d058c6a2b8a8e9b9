// Stand-in for CymeNia.Deployment.Updater.Utility.exe, the outside program part 016 copies and starts with
// "application" "registry key" "updater path" updater arguments. It runs the updater with those arguments,
// waits for it and exits with its exit code.
using System;
using System.Diagnostics;
using System.Linq;

namespace UpdateInstallationUtility
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var updater = Process.Start(new ProcessStartInfo(args[2], string.Join(" ", args.Skip(3))) { UseShellExecute = false });
            updater.WaitForExit();
            return updater.ExitCode;
        }
    }
}
