/*
 * Checks a web site by opening a response stream on a thread-pool thread and closing it unread;
 * reaching the stream means the site is available. Any exception gives false. That includes
 * timeouts, error statuses that WebClient reports as WebException, and URIs whose request is not
 * an HttpWebRequest, which fail the cast.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.InternetUtilities
{
    [UsedImplicitly]
    public sealed class WebSiteAvailabilityChecker : IWebSiteAvailabilityChecker
    {
        #region Constants

        private const int RequestTimeoutMs = 5000;

        #endregion

        #region Implementation of IWebSiteAvailabilityChecker

        public async Task<bool> CheckWebSiteIsAvailableAsync(Uri webSiteUri)
        {
            try
            {
                return await Task.Run(() =>
                {
                    using (new TimedOutWebClient(RequestTimeoutMs).OpenRead(webSiteUri))
                    {
                        return true;
                    }
                });
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Nested Types

        private sealed class TimedOutWebClient : WebClient
        {
            private readonly int _timeout;

            public TimedOutWebClient(int timeout)
            {
                _timeout = timeout;
            }

            protected override WebRequest GetWebRequest(Uri uri)
            {
                var request = (HttpWebRequest) base.GetWebRequest(uri);
                // All three timeouts get the same 5000 ms, bounding the response wait, stream
                // reads and the 100-Continue wait.
                request.Timeout = request.ReadWriteTimeout = request.ContinueTimeout = _timeout;
                return request;
            }
        }

        #endregion
    }
}
