/*
 * Immutable per-product uninstall settings. Null arguments and null action sequences become an
 * empty string and empty lists, so Uninstaller can read Arguments and Count without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers
{
    public sealed class UninstallerConfig
    {
        public string Arguments { get; }

        public Func<bool> CheckInstalled { get; }

        public IReadOnlyCollection<Func<Task<bool>>> PreUninstallActions { get; }
        public IReadOnlyCollection<Action> PostUninstallActions { get; }

        public UninstallerConfig(Func<bool> checkInstalled, string arguments = null,
            IEnumerable<Func<Task<bool>>> preUninstallActions = null, IEnumerable<Action> postUninstallActions = null)
        {
            // Unlike the other parameters, checkInstalled gets no default; Uninstaller calls it
            // without a null check.
            CheckInstalled = checkInstalled;

            Arguments = arguments ?? string.Empty;
            // ToList copies the sequence once, so later changes to the caller's collection do not
            // change the actions that run.
            PreUninstallActions = (preUninstallActions ?? Enumerable.Empty<Func<Task<bool>>>()).ToList();
            PostUninstallActions = (postUninstallActions ?? Enumerable.Empty<Action>()).ToList();
        }
    }
}
