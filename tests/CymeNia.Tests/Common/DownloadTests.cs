using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.Configuration;
using CymeNia.Common.DownloadManagement;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Hashing;
using CymeNia.Common.Serializers;
using CymeNia.Tests.Support;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class DownloadTests : IDisposable
    {
        private readonly StandInServer _server;
        private readonly byte[] _content;
        private readonly string _destinationPath;

        public DownloadTests()
        {
            _server = TestEnvironment.StartServer();
            // The cast wraps every 256 bytes, so the bytes repeat 0 to 255 and a chunk written at
            // the wrong offset would not match the expected array.
            _content = Enumerable.Range(0, 300000).Select(index => (byte)index).ToArray();
            Directory.CreateDirectory(Path.Combine(_server.DataFolder, "files"));
            File.WriteAllBytes(Path.Combine(_server.DataFolder, "files", "setup.exe"), _content);
            _destinationPath = Path.Combine(TestEnvironment.CreateTemporaryFolder(), "setup.exe");
        }

        private Uri FileUri => new Uri(_server.BaseUri, "files/setup.exe");

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public async Task DownloadsWithProgressAndStates()
        {
            var creation = await TestEnvironment.CreateFileDownloadManager(_server).CreateDownloadAsync(FileUri, _destinationPath);
            var states = new List<DownloadingState>();
            var progress = new List<int>();
            var download = creation.Result;
            download.DownloadingStateChanged += (sender, args) => states.Add(args.NewState);
            download.DownloadingProgressChanged += (sender, args) => progress.Add(args.ProgressPercentage);

            Assert.Equal(DownloadResult.Completed, await download.StartAsync());

            Assert.Equal(_content, File.ReadAllBytes(_destinationPath));
            // Exactly two state changes are expected, Downloading and then Completed, with no
            // pause in between.
            Assert.Equal("Downloading Completed", string.Join(" ", states));
            Assert.Equal(100, progress.Last());
            // Progress values must never decrease: sorting them must leave the list unchanged.
            Assert.Equal(progress.OrderBy(value => value), progress);
        }

        [Fact]
        public async Task ResumesAnInterruptedDownloadFromTheCache()
        {
            // The partial file is placed beside the destination with a ".download" suffix, the
            // same path the cancel test later expects to be removed.
            var partialPath = _destinationPath + ".download";
            File.WriteAllBytes(partialPath, _content.Take(100000).ToArray());
            var downloadCache = new AppDataFolderDownloadCache(new FileManager(), new Sha256HashAlgorithm(), new CommonConfigManager(), new NewtonsoftJsonSerializer());
            // Registering the partial file in the download cache lets CreateDownloadAsync pick it
            // up for the same URI.
            downloadCache.AddOrUpdate(FileUri, partialPath);

            var download = (await TestEnvironment.CreateFileDownloadManager(_server).CreateDownloadAsync(FileUri, _destinationPath)).Result;

            // 100000 of 300000 bytes is 33.3 percent, reported as 33.
            Assert.Equal(33, download.ProgressPercentage);
            Assert.Equal(DownloadResult.Completed, await download.StartAsync());
            Assert.Equal(_content, File.ReadAllBytes(_destinationPath));
            Assert.Equal("bytes=100000-", _server.ReceivedOn("/files/").Last().Headers["Range"]);
            // A completed download removes its cache entry.
            Assert.False(downloadCache.TryGetValue(FileUri, out _));

            // A partial file over 2 GiB resumes from its whole length.
            using (var partialFile = File.Create(partialPath))
            {
                // 2684354560 bytes is 2.5 GiB, above int.MaxValue (2147483647), so the resume
                // offset has to be carried as a long to produce the header below.
                partialFile.SetLength(2684354560);
            }

            downloadCache.AddOrUpdate(FileUri, partialPath);
            await (await TestEnvironment.CreateFileDownloadManager(_server).CreateDownloadAsync(FileUri, _destinationPath)).Result.StartAsync();
            Assert.Equal("bytes=2684354560-", _server.ReceivedOn("/files/").Last().Headers["Range"]);
        }

        [Fact]
        public async Task MissingFileFailsAndALostTransferPausesUntilCanceled()
        {
            var downloadManager = TestEnvironment.CreateFileDownloadManager(_server);
            // Creation already fails when the server answers 404 for the file.
            Assert.False((await downloadManager.CreateDownloadAsync(new Uri(_server.BaseUri, "files/missing.exe"), _destinationPath)).IsSuccessful);

            var download = (await downloadManager.CreateDownloadAsync(FileUri, _destinationPath)).Result;
            var paused = new TaskCompletionSource<bool>();
            // TrySetResult keeps only the first state change, so the assertion below needs
            // PausedNoNetwork to be the first state reported.
            download.DownloadingStateChanged += (sender, args) => paused.TrySetResult(args.NewState == DownloadingState.PausedNoNetwork);
            // The file is deleted after the download was created, so the transfer that StartAsync
            // begins gets 404 responses.
            File.Delete(Path.Combine(_server.DataFolder, "files", "setup.exe"));

            var downloading = download.StartAsync();
            Assert.True(await paused.Task);
            await download.CancelAsync();

            // Canceling completes the pending StartAsync with Canceled rather than an exception.
            Assert.Equal(DownloadResult.Canceled, await downloading);
            Assert.False(File.Exists(_destinationPath + ".download"));
            // A canceled download cannot be started again.
            await Assert.ThrowsAsync<InvalidOperationException>(() => download.StartAsync());
        }
    }
}
