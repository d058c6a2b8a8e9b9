// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
namespace SharpRaven.Data
{
    /// <summary>
    /// Sent in lower case as the event's "level".
    /// </summary>
    public enum ErrorLevel
    {
        Fatal,
        Error,
        Warning,
        Info,
        Debug
    }
}
