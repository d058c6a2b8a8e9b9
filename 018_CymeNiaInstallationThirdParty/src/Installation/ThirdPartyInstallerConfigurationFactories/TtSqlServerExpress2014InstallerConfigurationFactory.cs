/*
 * Builds the setup configuration for a SQL Server Express 2014 instance named TimeTrackerSQL. The
 * constructor fixes the UI mode, which defaults to Silent. GetInstallerConfig turns that mode into
 * a setup switch placed before a fixed command line and returns it with the installer URL and the
 * installed-check delegate. GetInstallerBehavior wraps the launcher and file manager in a
 * SqlServerInstallerBehavior.
 */
using System;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class TtSqlServerExpress2014InstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// Command-line switches passed to SQL Server setup on every install: the install action,
        /// license acceptance, the SQL feature, the TimeTrackerSQL instance, no updates, two
        /// skipped setup rules, SQL authentication with an sa password, and the Network Service
        /// account.
        /// </summary>
        private const string DefaultArguments = "/hideconsole /SkipInstallerRunCheck /ACTION=Install /IACCEPTSQLSERVERLICENSETERMS /features=SQL /INSTANCENAME=TimeTrackerSQL /UpdateEnabled=False /skiprules=RebootRequiredCheck WmiServiceStateCheck /SECURITYMODE=\"SQL\" /SAPWD=\"<SA_PASSWORD>\" /SQLSVCACCOUNT=\"NT AUTHORITY\\Network Service\"";

        private const string SilentArgument = "/q";
        private const string QuietSimpleArgument = "/qs";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly string _installerUrl;
        private readonly InstallationUiMode _installationUiMode;

        public TtSqlServerExpress2014InstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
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
            // Silent maps to "/q", QuietSimple to "/qs" and Full to an empty string; with Full the
            // joined string begins with a space.
            string installationUiArgument = GetInstallationUiModeArgument(_installationUiMode);

            var arguments =
                $"{installationUiArgument} {DefaultArguments}";

            // The checker method becomes a delegate here and is evaluated later by whoever calls
            // it through InstallerConfig.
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
                    // A value outside Full, Silent and QuietSimple throws, so a bad mode surfaces
                    // before any installer runs.
                    throw new ArgumentOutOfRangeException(nameof(installationUiMode), installationUiMode, null);
            }
        }
    }
}
