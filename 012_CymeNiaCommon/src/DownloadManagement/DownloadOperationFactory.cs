/*
 * Builds DownloadOperation instances, passing each one the cache, file, HTTP and network services
 * this factory was given. Create also calls Initialize before returning, so a new operation
 * already reports progress and state from any partial file the download cache knows for that URI,
 * without firing events.
 */
#region Using Directives

using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.InternetUtilities;

#endregion

namespace CymeNia.Common.DownloadManagement
{
    [UsedImplicitly]
    public class DownloadOperationFactory : IDownloadOperationFactory
    {
        #region Fields

        private readonly IDownloadCache _downloadCache;
        private readonly IFileManager _fileManager;
        private readonly IHttpDownloadWebClient _httpDownloadWebClient;
        private readonly INetworkManager _networkManager;

        #endregion

        #region Constructors

        public DownloadOperationFactory(IDownloadCache downloadCache,
                                        IFileManager fileManager,
                                        IHttpDownloadWebClient httpDownloadWebClient,
                                        INetworkManager networkManager)
        {
            _downloadCache = downloadCache;
            _fileManager = fileManager;
            _httpDownloadWebClient = httpDownloadWebClient;
            _networkManager = networkManager;
        }

        #endregion

        #region Methods

        /// <summary>
        /// totalSizeInBytes is the divisor for every progress percentage and the length that marks
        /// a cached file as complete.
        /// </summary>
        public IDownloadOperation Create(Uri sourceUri, string filePath, long totalSizeInBytes)
        {
            var downloadOperation = new DownloadOperation(sourceUri,
                                                          filePath,
                                                          totalSizeInBytes,
                                                          _downloadCache,
                                                          _fileManager,
                                                          _httpDownloadWebClient,
                                                          _networkManager);
            // Done here so callers see resumed progress before they subscribe or call StartAsync.
            downloadOperation.Initialize();
            return downloadOperation;
        }

        #endregion
    }
}
