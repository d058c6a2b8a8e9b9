/*
 * Treats any 2xx status as success: 204 gives true, while 301 and 404 give false.
 */
using System.Net;

namespace CymeNia.Common.Extensions
{
    public static class HttpWebReponseExtensions
    {
        public static bool IsSuccessfulStatusCode (this HttpWebResponse response)
        {
            var statusCode = (int) response.StatusCode;
            return statusCode >= 200 && statusCode < 300;
        }
    }
}
