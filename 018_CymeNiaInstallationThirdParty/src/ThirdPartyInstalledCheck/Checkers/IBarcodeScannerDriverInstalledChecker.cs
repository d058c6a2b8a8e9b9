/*
 * Extends the generic installed check with separate queries for Motorola and Zebra scanner
 * drivers, one for each of x86 and x64.
 */
namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    public interface IBarcodeScannerDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        bool CheckIfMotorolaX86DriverInstalled();

        bool CheckIfMotorolaX64DriverInstalled();

        bool CheckIfZebraX86DriverInstalled();

        bool CheckIfZebraX64DriverInstalled();
    }
}
