// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
using System;

namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(Exception exception)
        {
            Exception = exception;
            Level = ErrorLevel.Error;
        }

        public Exception Exception { get; }

        public ErrorLevel Level { get; set; }
    }
}
