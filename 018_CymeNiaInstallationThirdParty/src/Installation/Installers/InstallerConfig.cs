/*
 * Immutable description of one install: the parsed download URI, launch arguments, installed-check
 * delegate and ordered pre-setup actions. Null arguments become an empty string and null actions
 * an empty list, while an invalid URL makes new Uri throw UriFormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Installation.Installers
{
    public sealed class InstallerConfig
    {
        public Uri InstallationFileUri { get; }
        public string Arguments { get; }
        public Func<bool> CheckInstalled { get; }
        public IReadOnlyCollection<Func<Task<bool>>> PreSetupActions { get; }

        public InstallerConfig(string installationFileUrl, Func<bool> checkInstalled, string? arguments = null, IEnumerable<Func<Task<bool>>>? preSetupActions = null)
        {
            InstallationFileUri = new Uri(installationFileUrl);
            CheckInstalled = checkInstalled;
            Arguments = arguments ?? string.Empty;
            PreSetupActions = preSetupActions?.ToList() ?? new List<Func<Task<bool>>>();
        }
    }
}
