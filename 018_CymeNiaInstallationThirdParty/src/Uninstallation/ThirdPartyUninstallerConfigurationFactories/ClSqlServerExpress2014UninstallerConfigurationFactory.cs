/*
 * Builds the uninstall setup for one named database instance. GetUninstallerConfig pairs an
 * installed-check delegate with a command line made of a UI-mode switch followed by fixed
 * uninstall switches. GetUninstallerBehavior returns a SqlServer2014UninstallerBehavior, which
 * passes that line to the setup bootstrapper. The UI mode is fixed at construction and defaults to
 * Silent. The check is handed over as a delegate rather than run here, and it reports the instance
 * as present when either the injected checker or the service list finds it.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation.ThirdPartyUninstallerConfigurationFactories
{
    public sealed class ClSqlServerExpress2014UninstallerConfigurationFactory : IUninstallerConfigurationFactory
    {
        private const string ClSqlServerInstanceWinServiceName = @"MSSQL$CONCIERGELINKSQL";
        /// <summary>
        /// Names the same instance whose Windows service ClSqlServerInstanceWinServiceName looks
        /// for.
        /// </summary>
        private const string DefaultArguments = "/hideconsole /ACTION=Uninstall /features=SQL " +
                                                "/INSTANCENAME=ConciergeLinkSQL";
        private const string SilentArgument = "/q";
        private const string QuietSimpleArgument = "/qs";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IRegistryEditor _registryEditor;
        private readonly InstallationUiMode _installationUiMode;

        public ClSqlServerExpress2014UninstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            ILauncher launcher, IRegistryEditor registryEditor, InstallationUiMode installationUiMode = InstallationUiMode.Silent)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _launcher = launcher;
            _registryEditor = registryEditor;
            _installationUiMode = installationUiMode;
        }

        public UninstallerConfig GetUninstallerConfig()
        {
            // Full mode gives an empty switch, so the line then starts with a bare space, e.g. "
            // /hideconsole /ACTION=Uninstall ...". Silent gives "/q /hideconsole ...".
            string arguments = GetUninstallationUiModeArgument(_installationUiMode) + " " + DefaultArguments;
            return new UninstallerConfig(CheckIfClSqlServerInstanceInstalled, arguments);
        }

        public IUninstallerBehavior GetUninstallerBehavior()
        {
            return new SqlServer2014UninstallerBehavior(_launcher, _registryEditor);
        }

        private bool CheckIfClSqlServerInstanceInstalled()
        {
            bool thirdPartyInstalled = _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled();
            // Service names are compared with ==, which is an exact, case-sensitive match.
            bool winServiceInstalled = ServiceController.GetServices().Any(s => s.ServiceName == ClSqlServerInstanceWinServiceName);
            // Either source is enough, so a leftover service alone still makes the check report
            // the instance as installed.
            return thirdPartyInstalled || winServiceInstalled;
        }

        private string GetUninstallationUiModeArgument(InstallationUiMode installationUiMode)
        {
            switch (installationUiMode)
            {
                case InstallationUiMode.Full:
                    return string.Empty;
                case InstallationUiMode.Silent:
                    return SilentArgument;
                case InstallationUiMode.QuietSimple:
                    return QuietSimpleArgument;
                default:
                    // An unknown mode throws here, so a bad value surfaces on the first
                    // GetUninstallerConfig call and not in the constructor.
                    throw new ArgumentOutOfRangeException(nameof(installationUiMode), installationUiMode, null);
            }
        }
    }
}
