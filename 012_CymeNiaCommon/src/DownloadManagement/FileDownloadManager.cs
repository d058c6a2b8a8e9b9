/*
 * Creates a download operation for a URI after asking the server for the file's size with an HTTP
 * HEAD request. The size from the Content-Length header goes to the operation factory and drives
 * resume checks and progress. Every failure, whether a bad status, a missing length or an
 * exception, yields an unsuccessful result rather than a thrown error.
 */
#region Using Directives

using System;
using System.Net;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.Logger;

#endregion

namespace CymeNia.Common.DownloadManagement
{
    [UsedImplicitly]
    public class FileDownloadManager : IFileDownloadManager
    {
        #region Fields

        private readonly IDownloadOperationFactory _downloadOperationFactory;
        private readonly INetworkManager _networkManager;

        #endregion

        #region Constructors

        public FileDownloadManager(IDownloadOperationFactory downloadOperationFactory,
                                   INetworkManager networkManager)
        {
            _downloadOperationFactory = downloadOperationFactory;
            _networkManager = networkManager;
        }

        #endregion

        #region Methods

        public async Task<OperationResult<IDownloadOperation>> CreateDownloadAsync(Uri sourceUri, string filePath)
        {
            try
            {
                // Re-checks connectivity before the request, and again in the catch after a
                // failure.
                _networkManager.RecheckInternetAvailability();

                using (var webResponse = await RequestHeadersAsync(sourceUri))
                {
                    if (!webResponse.IsSuccessfulStatusCode())
                    {
                        return OperationResult<IDownloadOperation>.CreateUnsuccessful();
                    }

                    var contentLengthResult = webResponse.Headers.GetContentLength();
                    // Without a content length the operation could not compute progress or
                    // recognise a complete file, so none is created.
                    if (!contentLengthResult.IsSuccessful)
                    {
                        return OperationResult<IDownloadOperation>.CreateUnsuccessful();
                    }

                    var downloadOperation = _downloadOperationFactory.Create(sourceUri, filePath, contentLengthResult.Result);
                    return OperationResult.CreateSuccessful(downloadOperation);
                }
            }
            catch (Exception ex)
            {
                _networkManager.RecheckInternetAvailability();

                LoggerContext.Current.LogWarning($"Could not create download operation for {sourceUri} to download to {filePath}.", ex);
                return OperationResult<IDownloadOperation>.CreateUnsuccessful();
            }
        }

        private static async Task<HttpWebResponse> RequestHeadersAsync(Uri uri)
        {
            var webRequest = WebRequest.Create(uri);
            // HEAD returns only headers, so the size is known without downloading the body.
            webRequest.Method = "HEAD";

            // The cast assumes an HTTP or HTTPS URI; other schemes throw, which the caller's catch
            // turns into an unsuccessful result.
            return (HttpWebResponse)await webRequest.GetResponseAsync();
        }

        #endregion
    }
}
