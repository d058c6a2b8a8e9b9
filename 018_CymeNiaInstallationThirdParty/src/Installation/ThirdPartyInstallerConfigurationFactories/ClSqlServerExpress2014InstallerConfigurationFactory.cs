/*
 * Builds the setup configuration for a SQL Server Express 2014 instance named ConciergeLinkSQL.
 * GetInstallerConfig puts a UI-mode switch, chosen at construction, in front of a fixed command
 * line and pairs it with the installer URL and the injected installed-check. GetInstallerBehavior
 * hands the launcher and file manager to a SqlServerInstallerBehavior. Both methods only read
 * readonly fields, so they can be called in any order and more than once.
 */
using System;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class ClSqlServerExpress2014InstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// Fixed SQL Server setup switches: the install action, license acceptance, the SQL engine
        /// feature only, the instance name, updates turned off, two setup rules skipped, SQL
        /// authentication with an sa password, and Network Service as the engine's service account.
        /// </summary>
        private const string DefaultArguments = "/hideconsole /SkipInstallerRunCheck /ACTION=Install /IACCEPTSQLSERVERLICENSETERMS /features=SQL /INSTANCENAME=ConciergeLinkSQL /UpdateEnabled=False /skiprules=RebootRequiredCheck WmiServiceStateCheck /SECURITYMODE=\"SQL\" /SAPWD=\"<SA_PASSWORD>\" /SQLSVCACCOUNT=\"NT AUTHORITY\\Network Service\"";

        private const string SilentArgument = "/q";
        private const string QuietSimpleArgument = "/qs";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly string _installerUrl;
        /// <summary>
        /// Omitting this argument selects Silent, so the default command line begins with "/q".
        /// </summary>
        private readonly InstallationUiMode _installationUiMode;

        public ClSqlServerExpress2014InstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            ILauncher launcher,
            IFileManager fileManager,
            string installerUrl,
            InstallationUiMode installationUiMode = InstallationUiMode.Silent)
        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _launcher = launcher;
            _fileManager = fileManager;
            _installerUrl = installerUrl;
            _installationUiMode = installationUiMode;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // Full mode yields an empty prefix, so the command line then begins with a space ("
            // /hideconsole ..."); Silent yields "/q /hideconsole ...".
            string installationUiArgument = GetInstallationUiModeArgument(_installationUiMode);

            var arguments =
                $"{installationUiArgument} {DefaultArguments}";

            // The checker's method is passed as a delegate and is not called here, so the
            // installed state is read only when InstallerConfig invokes it.
            return new InstallerConfig(_installerUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled,
                arguments);
        }

        public IInstallerBehavior GetInstallerBehavior()
        {
            return new SqlServerInstallerBehavior(_launcher, _fileManager);
        }

        private string GetInstallationUiModeArgument(InstallationUiMode installationUiMode)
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
                    // Any enum value other than the three handled modes, such as an integer cast
                    // to InstallationUiMode, throws here, so no config is produced.
                    throw new ArgumentOutOfRangeException(nameof(installationUiMode), installationUiMode, null);
            }
        }
    }
}
