/*
 * Runs a named uninstaller file with the config's arguments on a thread-pool thread and returns
 * the launcher's exit code. Which exit codes count as success defaults to {0} when no list is
 * given.
 */
using CymeNia.Common.SystemUtilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors
{
    internal sealed class UninstallFileUninstallerBehavior : IUninstallerBehavior
    {
        private readonly ILauncher _launcher;
        private readonly string _fileName;

        public IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        public UninstallFileUninstallerBehavior(ILauncher launcher, string fileName,
                                                IReadOnlyCollection<int> successfulExitCodes = null)
        {
            _launcher = launcher;
            _fileName = fileName;
            // A null list becomes {0}; an empty list passed in is kept as is, and then no exit
            // code would count as success.
            SuccessfulExitCodes = successfulExitCodes ?? new List<int> { 0 };
        }

        public async Task<int?> UninstallAsync(string arguments = null)
        {
            return await Task.Run(() =>
            {
                // The launcher's result, which may be null, is returned unchanged; Uninstaller
                // treats null as failure.
                return _launcher.ExecuteFile(_fileName, arguments, true, true, false);
            });
        }
    }
}
