// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
using System.Collections.Generic;
using SharpRaven.Data;

namespace SharpRaven
{
    public interface IRavenClient
    {
        string Logger { get; set; }

        string Release { get; set; }

        /// <summary>
        /// Sent with every event, beside the event's own tags.
        /// </summary>
        IDictionary<string, string> Tags { get; }

        /// <summary>
        /// Returns the event id, or null when nothing was sent.
        /// </summary>
        string Capture(SentryEvent @event);
    }
}
