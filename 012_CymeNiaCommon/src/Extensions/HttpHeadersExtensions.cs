/*
 * Reads HTTP header values as OperationResult values, so a missing header gives an unsuccessful
 * result rather than an exception.
 */
using System.Net;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.Extensions
{
    public static class HttpHeadersExtensions
    {
        #region Constants

        private const string ContentLengthHttpHeaderName = "Content-Length";

        #endregion

        public static OperationResult<long> GetContentLength(this WebHeaderCollection headers)
        {
            var result = headers.GetHeaderValue(ContentLengthHttpHeaderName);
            // A Content-Length that is present but not numeric makes long.Parse throw. The parsed
            // long converts implicitly to a successful result.
            return result.IsSuccessful
                ? long.Parse(result.Result)
                : OperationResult<long>.CreateUnsuccessful();
        }

        private static OperationResult<string> GetHeaderValue(this WebHeaderCollection headers, string headerName)
        {
            // A null collection, an absent header and an empty value all yield an unsuccessful
            // result.
            if (headers == null)
                return OperationResult<string>.CreateUnsuccessful();
   
            var headerValue = headers[headerName];

            return string.IsNullOrEmpty(headerValue) 
                ? OperationResult<string>.CreateUnsuccessful() 
                : headerValue;
        }
    }
}
