// Small stand-in for the GoogleAnalyticsTracker package (Measurement Protocol client), written from its callers in this repo.
namespace GoogleAnalyticsTracker.Core.TrackerParameters.Interface
{
    public interface IGeneralParameters
    {
        string CacheBuster { get; set; }
    }

    public interface IHitParameters
    {
    }

    public interface IUserParameters
    {
        string ClientId { get; set; }

        string UserId { get; set; }
    }

    public interface ISystemInfoParameters
    {
        string UserLanguage { get; set; }
    }

    public interface IContentInformationParameters
    {
    }

    public interface ISessionParameters
    {
    }

    public interface ITrafficSourcesParameters
    {
    }
}
