/*
 * Maps a third party to its installed checker.
 */
namespace CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck
{
    public interface IThirdPartyInstalledCheckerFactory
    {
        IThirdPartyInstalledChecker CreateFrom(ThirdParties thirdParty);
    }
}
