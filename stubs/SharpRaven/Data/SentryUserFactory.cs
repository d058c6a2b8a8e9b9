// Small stand-in for the SharpRaven package (Sentry client), written from its callers in this repo.
using System;

namespace SharpRaven.Data
{
    /// <summary>
    /// The default user: the name of the account the process runs under.
    /// </summary>
    public class SentryUserFactory : ISentryUserFactory
    {
        public SentryUser Create()
        {
            return new SentryUser(Environment.UserName);
        }
    }
}
