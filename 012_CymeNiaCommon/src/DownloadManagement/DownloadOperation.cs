/*
 * Downloads one URI to a file, resuming a partly downloaded file recorded in the download cache
 * and retrying while the network is unavailable. StartAsync begins the first attempt and returns a
 * task that completes once with Completed, Failed or Canceled. Each attempt looks up the partial
 * file, sends a ranged or full GET and copies the response into a file with a .download suffix,
 * reporting progress as bytes land. Network and I/O errors pause the operation and arm a one-shot
 * retry timer; completion renames the file to the requested path, failure or cancellation deletes
 * it, and each drops the cache entry.
 */
#region Using Directives

using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.InternetUtilities;
using CymeNia.Common.IO;
using CymeNia.Common.Logger;
using CymeNia.Common.Threading;

#endregion

namespace CymeNia.Common.DownloadManagement
{
    internal class DownloadOperation : IDownloadOperation
    {
        #region Constants

        private const int DefaultBufferSize = 81920;
        private const double AttempDownloadIntervalInMilliseconds = 4 * 1000;
        /// <summary>
        /// With a 4 second retry interval and 60 attempts, retries stop after about four minutes
        /// without any bytes being written, since each write resets the count.
        /// </summary>
        private const int MaxAttemptsCount = 60;
        /// <summary>
        /// A read that stalls longer than this fails instead of blocking the copy loop.
        /// </summary>
        private const int DownloadReadTimeoutInMilliseconds = 5 * 1000;
        /// <summary>
        /// Suffix added to the requested path while the file is incomplete, and stripped on
        /// completion.
        /// </summary>
        private const string DownloadingFileExtension = ".download";

        #endregion

        #region Fields

        private readonly Uri _sourceUri;
        private readonly string _downloadDestinationFilePath;

        private readonly IDownloadCache _downloadCache;
        private readonly IFileManager _fileManager;
        private readonly IHttpDownloadWebClient _httpDownloadWebClient;
        private readonly INetworkManager _networkManager;

        private readonly System.Timers.Timer _attemptDownloadTimer;

        private readonly long _totalSizeInBytes;
        private readonly CancellationTokenSource _downloadCancellationTokenSource;
        /// <summary>
        /// Held for the whole of a download attempt; CancelAsync takes it so that cleanup waits for
        /// the running attempt to leave.
        /// </summary>
        private readonly IAsyncResourceLocker _downloadResourceLocker;
        private int _progressPercentage;
        private DownloadingState _downloadingState;

        /// <summary>
        /// Created by the first StartAsync and shared by later calls; null means the operation was
        /// never started.
        /// </summary>
        private TaskCompletionSource<DownloadResult> _downloadCompletedTaskCompletionSource;
        private int _downloadAttemptsCount;
        #endregion

        #region Events

        public event EventHandler<DownloadingProgressChangedEventArgs> DownloadingProgressChanged;
        public event EventHandler<DownloadingStateChangedEventArgs> DownloadingStateChanged;

        #endregion

        #region Properties

        public int ProgressPercentage
        {
            get { return _progressPercentage; }
            private set
            {
                // Events fire only on change, so repeated writes within the same percent raise
                // nothing.
                if (_progressPercentage != value)
                {
                    _progressPercentage = value;
                    DownloadingProgressChanged.RaiseEvent(this, new DownloadingProgressChangedEventArgs(_progressPercentage));
                }
            }
        }

        public DownloadingState CurrentState
        {
            get { return _downloadingState; }
            private set
            {
                if (_downloadingState != value)
                {
                    // Any state other than Completed, NotStarted and Canceled, including Failed
                    // and PausedNoNetwork, asks the network manager to re-check connectivity
                    // before the event fires.
                    if (!(value == DownloadingState.Completed || value == DownloadingState.NotStarted || value == DownloadingState.Canceled))
                    {
                        _networkManager.RecheckInternetAvailability();
                    }

                    _downloadingState = value;
                    DownloadingStateChanged.RaiseEvent(this, new DownloadingStateChangedEventArgs(_downloadingState));
                }
            }
        }

        #endregion

        #region Constructors

        public DownloadOperation(Uri sourceUri,
                                 string destinationFilePath,
                                 long totalSizeInBytes,
                                 IDownloadCache downloadCache,
                                 IFileManager fileManager,
                                 IHttpDownloadWebClient httpHttpDownloadWebClient,
                                 INetworkManager networkManager)
        {
            _sourceUri = sourceUri;
            // All writes go to the path with the .download suffix; the requested path is used only
            // when the file is moved at completion.
            _downloadDestinationFilePath = destinationFilePath + DownloadingFileExtension;
            _totalSizeInBytes = totalSizeInBytes;

            _downloadCache = downloadCache;
            _fileManager = fileManager;
            _httpDownloadWebClient = httpHttpDownloadWebClient;
            _networkManager = networkManager;

            // AutoReset false makes each Start produce a single retry attempt.
            _attemptDownloadTimer = new System.Timers.Timer(AttempDownloadIntervalInMilliseconds) { AutoReset = false };
            _attemptDownloadTimer.Elapsed += AttemptDownloadTimerOnElapsed;

            _downloadCancellationTokenSource = new CancellationTokenSource();
            _downloadResourceLocker = new AsyncResourceLocker();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the factory before the operation is handed out; it sets the backing fields
        /// directly so no events are raised and no network check is made.
        /// </summary>
        public void Initialize()
        {
            _progressPercentage = 0;
            _downloadingState = DownloadingState.NotStarted;

            string cachedPath;
            if (!_downloadCache.TryGetValue(_sourceUri, out cachedPath))
            {
                return;
            }

            long currentFileSizeInBytes;
            try
            {
                // A cached path whose file size cannot be read is forgotten, and the operation
                // starts from zero.
                currentFileSizeInBytes = _fileManager.GetFileSize(cachedPath);
            }
            catch
            {
                _downloadCache.Remove(_sourceUri);
                return;
            }

            // Progress of a resumed file, e.g. 25,000,000 of 100,000,000 bytes gives 25, which
            // marks the state Downloading; anything under 0.5% rounds to 0 and stays NotStarted.
            _progressPercentage = (int)Math.Round(((double)currentFileSizeInBytes / _totalSizeInBytes) * 100);
            if (_progressPercentage > 0)
            {
                _downloadingState = DownloadingState.Downloading;
            }
        }

        public async Task<DownloadResult> StartAsync()
        {
            // Failed, Canceled and Completed are final; a paused or running operation can still be
            // awaited.
            if (CurrentState == DownloadingState.Canceled ||
                CurrentState == DownloadingState.Failed ||
                CurrentState == DownloadingState.Completed)
            {
                throw new InvalidOperationException("Download has already finished.");
            }

            // Only the first call starts the download; later calls await the same result.
            if (_downloadCompletedTaskCompletionSource == null)
            {
                _downloadCompletedTaskCompletionSource = new TaskCompletionSource<DownloadResult>();
                StartDownload();
            }

            return await _downloadCompletedTaskCompletionSource.Task;
        }

        public async Task CancelAsync()
        {
            // A never-started operation has no result to complete, so cancelling it does nothing.
            if (_downloadCompletedTaskCompletionSource == null)
            {
                return;
            }

            // Signals the copy loop and stops pending retries before waiting for the lock, which
            // the running attempt holds until its loop ends.
            _downloadCancellationTokenSource.Cancel();
            _attemptDownloadTimer.Stop();

            using (await _downloadResourceLocker.GetAccessAsync())
            {
                OnDownloadCanceled();
            }

            await _downloadCompletedTaskCompletionSource.Task;
        }

        /// <summary>
        /// Entry point for the first attempt and for every timer retry, so the cache is read again
        /// each time.
        /// </summary>
        private void StartDownload()
        {
            string cachedPath;
            if (!_downloadCache.TryGetValue(_sourceUri, out cachedPath))
            {
                StartDownloadWholeFile();
                return;
            }

            long currentFileSizeInBytes;
            try
            {
                currentFileSizeInBytes = _fileManager.GetFileSize(cachedPath);
            }
            catch
            {
                StartDownloadWholeFile();
                return;
            }

            // A partial file that already has the full length completes at once without a request.
            if (currentFileSizeInBytes == _totalSizeInBytes)
            {
                OnDownloadCompleted();

                return;
            }

            StartDownloadPartOfFile(currentFileSizeInBytes);
        }

        private void StartDownloadWholeFile()
        {
            // Records the .download path before any request, so a later retry or restart resumes
            // this file.
            _downloadCache.AddOrUpdate(_sourceUri, _downloadDestinationFilePath);
            StartDownloadPartOfFile(0);
        }

        /// <summary>
        /// Runs without being awaited, so every exception must be handled here; the lock keeps a
        /// retry and a cancel from overlapping this attempt.
        /// </summary>
        private async void StartDownloadPartOfFile(long offset)
        {
            try
            {
                using (await _downloadResourceLocker.GetAccessAsync())
                {
                    using (var httpDownloadRequestResponse = await _httpDownloadWebClient.RequestDownloadAsync(_sourceUri, offset))
                    {
                        if (!httpDownloadRequestResponse.IsSuccessfulStatusCode())
                        {
                            LoggerContext.Current.LogWarning(
                                $"Download request failed for {_sourceUri} to download to {_downloadDestinationFilePath}, http status code - {httpDownloadRequestResponse.StatusCode}.");
                            // A non-success HTTP status ends the operation instead of retrying.
                            OnDownloadFailed();
                            return;
                        }

                        CurrentState = DownloadingState.Downloading;

                        // 206 means the server honoured the range and the bytes are appended to
                        // the partial file; any other success status carries the whole body, which
                        // replaces the file.
                        var isFilePartlyDownloaded = (httpDownloadRequestResponse.StatusCode == HttpStatusCode.PartialContent);
                        using (var sourceStream = httpDownloadRequestResponse.GetResponseStream())
                        {
                            await DownloadAsync(sourceStream, isFilePartlyDownloaded);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionType = ex.GetType();
                // Only the exact types WebException and IOException pause and retry; other
                // exceptions, including subclasses of these two, fail the operation.
                if (exceptionType == typeof(WebException) ||
                    exceptionType == typeof(IOException))
                {
                    CurrentState = DownloadingState.PausedNoNetwork;
                    _attemptDownloadTimer.Start();
                }
                else
                {
                    LoggerContext.Current.LogWarning(
                        $"Could start download for {_sourceUri} to download to {_downloadDestinationFilePath}.",
                        ex);
                    OnDownloadFailed();
                }
            }
        }

        private async Task DownloadAsync(Stream sourceStream, bool isFilePartlyDownloaded)
        {
            string destinationFilePath;
            // For a partial response the cached path is used; otherwise, or if the entry is gone,
            // the default .download path.
            if (!(isFilePartlyDownloaded && _downloadCache.TryGetValue(_sourceUri, out destinationFilePath)))
            {
                destinationFilePath = _downloadDestinationFilePath;
            }

            // FileShare.None keeps other openers out until the stream is closed; a full response
            // truncates the file through FileMode.Create.
            using (var downloadFileStream = new FileStream(destinationFilePath, isFilePartlyDownloaded ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.None))
            using (var notifyingDownloadFileStream = new NotifyingStream(downloadFileStream))
            {
                try
                {
                    _networkManager.RecheckInternetAvailability();

                    // Appends after the existing bytes, so stream positions count from the start
                    // of the file; for a new file this is position 0.
                    notifyingDownloadFileStream.Seek(0, SeekOrigin.End);
                    notifyingDownloadFileStream.BytesWritten += NotifyingDownloadFileStreamOnBytesWritten;

                    if (sourceStream.CanTimeout)
                    {
                        sourceStream.ReadTimeout = DownloadReadTimeoutInMilliseconds;
                    }

                    var downloadCancellationToken = _downloadCancellationTokenSource.Token;
                    await Task.Run(() =>
                    {
                        var buffer = new byte[DefaultBufferSize];
                        int bytesRead;
                        while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            notifyingDownloadFileStream.Write(buffer, 0, bytesRead);
                            // Checked after each chunk, so cancellation takes effect once the
                            // current read returns.
                            downloadCancellationToken.ThrowIfCancellationRequested();
                        }
                    },
                               downloadCancellationToken);
                }
                catch (Exception ex)
                {
                    var exceptionType = ex.GetType();
                    if (exceptionType == typeof(TaskCanceledException) ||
                        exceptionType == typeof(OperationCanceledException))
                    {
                        // Cancellation returns quietly; CancelAsync finishes the operation once it
                        // gets the lock.
                        return;
                    }
                    else if (exceptionType == typeof(WebException) ||
                             exceptionType == typeof(IOException))
                    {
                        // Same pause-and-retry path as a failed request.
                        CurrentState = DownloadingState.PausedNoNetwork;
                        _attemptDownloadTimer.Start();
                        return;
                    }
                    else
                    {
                        LoggerContext.Current.LogWarning($"Downloading failed for {_sourceUri} to download to {_downloadDestinationFilePath}.",
                                                         ex);
                        OnDownloadFailed();
                        return;
                    }
                }
                finally
                {
                    notifyingDownloadFileStream.BytesWritten -= NotifyingDownloadFileStreamOnBytesWritten;
                }
            }

            // Runs after the using blocks close the file, which the move needs because it was
            // opened with FileShare.None.
            OnDownloadCompleted();
        }

        private void NotifyingDownloadFileStreamOnBytesWritten(object sender, BytesWrittenEventArgs e)
        {
            // Any received data shows the network works again, so the retry budget starts over.
            ResetDownloadAttemptsCount();
            // StreamPosition includes bytes from earlier attempts: resuming at 40 of 100 MB and
            // writing 10 MB gives position 50 MB and 50%.
            ProgressPercentage = (int)Math.Round(((double)e.StreamPosition / _totalSizeInBytes) * 100);
        }

        private void OnDownloadCanceled()
        {
            // Unhooking the timer keeps a pending retry from restarting a finished operation.
            _attemptDownloadTimer.Elapsed -= AttemptDownloadTimerOnElapsed;
            CleanUp();

            CurrentState = DownloadingState.Canceled;

            // TrySetResult lets a second final outcome pass without throwing; the first result
            // wins.
            _downloadCompletedTaskCompletionSource.TrySetResult(DownloadResult.Canceled);
        }

        private void OnDownloadFailed()
        {
            _attemptDownloadTimer.Elapsed -= AttemptDownloadTimerOnElapsed;
            CleanUp();

            CurrentState = DownloadingState.Failed;

            _downloadCompletedTaskCompletionSource.TrySetResult(DownloadResult.Failed);
        }

        private void OnDownloadCompleted()
        {
            _attemptDownloadTimer.Elapsed -= AttemptDownloadTimerOnElapsed;

            string sourceFilePath;
            if (!_downloadCache.TryGetValue(_sourceUri, out sourceFilePath))
            {
                sourceFilePath = _downloadDestinationFilePath;
            }

            // Strips the suffix to get the requested path, which is overwritten if it exists.
            var destinationFilePath = _downloadDestinationFilePath.Replace(DownloadingFileExtension, string.Empty);
            try
            {
                _fileManager.MoveFile(sourceFilePath, destinationFilePath, true);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not move file from {sourceFilePath} to {destinationFilePath} after download completed.", ex);
            }

            // The cache entry is dropped even when the move failed, so a later download starts
            // fresh.
            _downloadCache.Remove(_sourceUri);

            CurrentState = DownloadingState.Completed;

            _downloadCompletedTaskCompletionSource.TrySetResult(DownloadResult.Completed);
        }

        /// <summary>
        /// Deletes whichever partial file the cache points to, falling back to the default
        /// .download path, then forgets the entry.
        /// </summary>
        private void CleanUp()
        {
            string downloadingFilePath;
            if (!_downloadCache.TryGetValue(_sourceUri, out downloadingFilePath))
            {
                downloadingFilePath = _downloadDestinationFilePath;
            }

            try
            {
                _fileManager.DeleteFile(downloadingFilePath);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not delete file when cleaning up download {downloadingFilePath}.", ex);
            }

            _downloadCache.Remove(_sourceUri);
        }

        #endregion

        #region Private Methods

        private void AttemptDownloadTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // Counts retries since the last written bytes; the 61st elapsed event without progress
            // fails the download.
            if (_downloadAttemptsCount < MaxAttemptsCount)
            {
                _downloadAttemptsCount += 1;
                StartDownload();
            }
            else
            {
                OnDownloadFailed();
            }
        }

        private void ResetDownloadAttemptsCount()
        {
            _downloadAttemptsCount = 0;
        }

        #endregion

        #region IDisposable

        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The finalizer path only marks disposal and leaves managed objects alone.
                if (disposing)
                {
                    _attemptDownloadTimer.Elapsed -= AttemptDownloadTimerOnElapsed;
                    _attemptDownloadTimer.Dispose();

                    _downloadCancellationTokenSource.Dispose();
                }

                _disposed = true;
            }
        }

        ~DownloadOperation()
        {
            Dispose(false);
        }

        #endregion
    }
}
