/*
 * Installed checker that can also test the x86 and x64 driver separately.
 */
namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    public interface IMotorolaCoreScannerDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        bool CheckIfX86DriverInstalled();

        bool CheckIfX64DriverInstalled();
    }
}
