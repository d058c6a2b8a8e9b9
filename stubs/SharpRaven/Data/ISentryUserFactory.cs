// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
namespace SharpRaven.Data
{
    /// <summary>
    /// Builds the user sent with each event.
    /// </summary>
    public interface ISentryUserFactory
    {
        SentryUser Create();
    }
}
