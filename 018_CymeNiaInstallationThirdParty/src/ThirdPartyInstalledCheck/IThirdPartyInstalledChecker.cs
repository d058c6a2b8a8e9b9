/*
 * Answers whether a third party is installed; the factories pass this method as a delegate.
 */
namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck
{
    public interface IThirdPartyInstalledChecker
    {
        bool CheckIfThirdPartyInstalled();
    }
}
