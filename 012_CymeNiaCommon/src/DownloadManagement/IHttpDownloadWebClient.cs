/*
 * Asks asynchronously for a URI at an offset, giving the HTTP response.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace CymeNia.Common.DownloadManagement
{
    public interface IHttpDownloadWebClient
    {
        Task<HttpWebResponse> RequestDownloadAsync(Uri uri, long offset);
    }
}
