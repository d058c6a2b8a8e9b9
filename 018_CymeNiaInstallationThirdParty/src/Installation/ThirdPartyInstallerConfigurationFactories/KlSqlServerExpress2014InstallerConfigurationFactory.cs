/*
 * Builds the setup configuration for a SQL Server Express 2014 instance named KeyLinkSQLV2.
 * GetInstallerConfig puts the switch for the UI mode chosen at construction in front of a fixed
 * argument string and pairs the result with the installer URL and the injected installed-check.
 * GetInstallerBehavior returns a SqlServerInstallerBehavior built from the launcher and file
 * manager. No state changes after construction, so both methods are repeatable.
 */
using System;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.SystemUtilities;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class KlSqlServerExpress2014InstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        /// <summary>
        /// SQL Server setup switches that every install uses: the install action, license
        /// acceptance, the SQL feature, the KeyLinkSQLV2 instance name, no updates, two skipped
        /// setup rules, SQL security mode with an sa password, and Network Service as the service
        /// account.
        /// </summary>
        private const string DefaultArguments = "/hideconsole /SkipInstallerRunCheck /ACTION=Install /IACCEPTSQLSERVERLICENSETERMS /features=SQL /INSTANCENAME=KeyLinkSQLV2 /UpdateEnabled=False /skiprules=RebootRequiredCheck WmiServiceStateCheck /SECURITYMODE=\"SQL\" /SAPWD=\"<SA_PASSWORD>\" /SQLSVCACCOUNT=\"NT AUTHORITY\\Network Service\"";

        private const string SilentArgument = "/q";
        private const string QuietSimpleArgument = "/qs";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly ILauncher _launcher;
        private readonly IFileManager _fileManager;
        private readonly string _installerUrl;
        /// <summary>
        /// Defaults to Silent through the optional constructor argument.
        /// </summary>
        private readonly InstallationUiMode _installationUiMode;

        public KlSqlServerExpress2014InstallerConfigurationFactory(IThirdPartyInstalledChecker thirdPartyInstalledChecker,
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
            // With QuietSimple the result is "/qs /hideconsole ..."; with Full the empty prefix
            // leaves a single leading space before "/hideconsole".
            string installationUiArgument = GetInstallationUiModeArgument(_installationUiMode);

            var arguments =
                $"{installationUiArgument} {DefaultArguments}";

            // The installed-check is handed over as a method group, so the registry is queried
            // only when InstallerConfig calls it, not here.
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
                    // An undefined enum value stops config creation with an exception rather than
                    // silently dropping the UI switch.
                    throw new ArgumentOutOfRangeException(nameof(installationUiMode), installationUiMode, null);
            }
        }
    }
}
