namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck.Checkers
{
    /// <summary>
    /// Tells the CymeNia-supplied driver apart from the vendor's official driver.
    /// </summary>
    public interface ITopazSignaturePadDriverInstalledChecker : IThirdPartyInstalledChecker
    {
        bool CheckIfCymeNiaDriverInstalled();

        bool CheckIfOfficialDriverInstalled();
    }
}
