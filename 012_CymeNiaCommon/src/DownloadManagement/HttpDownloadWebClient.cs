/*
 * Sends the GET request for a download, asking for the bytes from an offset onward when resuming.
 */
#region Using Directives

using System;
using System.Net;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;

#endregion

namespace CymeNia.Common.DownloadManagement
{
    [UsedImplicitly]
    public class HttpDownloadWebClient : IHttpDownloadWebClient
    {
        #region Constants

        private const string AcceptAllHeaderValue = "*/*";

        #endregion

        #region Methods

        public async Task<HttpWebResponse> RequestDownloadAsync(Uri uri, long offset)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.Method = "GET";
            if (offset != 0)
            {
                webRequest.Accept = AcceptAllHeaderValue;
                // AddRange with one value requests bytes from offset to the end; offset 0 sends no
                // Range header, so the full body is returned.
                webRequest.AddRange(offset);
            }

            return (HttpWebResponse)await webRequest.GetResponseAsync();
        }

        #endregion
    }
}
