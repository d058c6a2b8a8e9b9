/*
 * Supplies the installation recipe for SQL Server LocalDB 2012. A single .msi URL is used on every
 * bitness and run with the Windows Installer basic-UI switch /qb and the property that accepts the
 * LocalDB license terms. It is skipped when the installed-check passes.
 */
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories
{
    public sealed class SqlServerLocalDb2012InstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private const string Silent = "/qb IACCEPTSQLLOCALDBLICENSETERMS=YES";

        private readonly IThirdPartyInstalledChecker _thirdPartyInstalledChecker;
        private readonly string _installerUrl;

        public SqlServerLocalDb2012InstallerConfigurationFactory(
            IThirdPartyInstalledChecker thirdPartyInstalledChecker,
            string installerUrl)

        {
            _thirdPartyInstalledChecker = thirdPartyInstalledChecker;
            _installerUrl = installerUrl;
        }

        public InstallerConfig GetInstallerConfig()
        {
            // The argument constant is passed as is, and the installed-check is bound as a
            // delegate that the Installer evaluates later.
            return new InstallerConfig(_installerUrl, _thirdPartyInstalledChecker.CheckIfThirdPartyInstalled, Silent);
        }

        public IInstallerBehavior GetInstallerBehavior() => new SingleFileInstallerBehavior(SingleFileType.Msi);
    }
}
