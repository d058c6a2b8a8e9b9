/*
 * Persists a map from download URIs to local file paths as small JSON files in a DownloadCache
 * folder under the application data directory. Each URI maps to one file named by the hex form of
 * a hash of its UTF-8 text, so writing the same URI again overwrites its entry. Public methods
 * first make sure the folder exists, and most file and serialization errors are logged as warnings
 * instead of thrown. Reading an entry rewrites it with the current time, and CleanUp deletes
 * entries, with the files they point to, that were not read or written within the configured
 * expiration.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using CymeNia.Common.Annotations;
using CymeNia.Common.Configuration;
using CymeNia.Common.Extensions;
using CymeNia.Common.FileSystemUtilities;
using CymeNia.Common.Hashing;
using CymeNia.Common.Logger;
using CymeNia.Common.Serializers;

#endregion

namespace CymeNia.Common.DownloadManagement
{
    [UsedImplicitly]
    public class AppDataFolderDownloadCache : IDownloadCache
    {
        #region Constants

        private const string DownloadCacheFolderName = "DownloadCache";
        private const string CacheFileExtension = ".tmp";
        /// <summary>
        /// Matches only entry files, so other files in the folder are ignored by CleanUp.
        /// </summary>
        private static readonly string CacheFileSearchPattern = $"*{CacheFileExtension}";

        #endregion

        #region Fields

        private readonly IFileManager _fileManager;
        private readonly IHashAlgorithm _hashAlgorithm;
        private readonly IJsonSerializer _jsonSerializer;

        private readonly string _downloadCacheFolderPath;
        /// <summary>
        /// Age limit for entries, measured from their last read or write.
        /// </summary>
        private readonly TimeSpan _downloadCacheExpiration;

        #endregion

        #region Constructors

        public AppDataFolderDownloadCache(IFileManager fileManager,
                                          IHashAlgorithm hashAlgorithm,
                                          ICommonConfigManager commonConfigManager,
                                          IJsonSerializer jsonSerializer)
        {
            _fileManager = fileManager;
            _hashAlgorithm = hashAlgorithm;
            _jsonSerializer = jsonSerializer;

            _downloadCacheFolderPath = Path.Combine(commonConfigManager.AppDataDirectory, DownloadCacheFolderName);
            _downloadCacheExpiration = commonConfigManager.DownloadCacheExpiration;
        }

        #endregion

        #region Methods

        public void AddOrUpdate(Uri uri, string path)
        {
            Prepare();

            var cacheFilePath = GetCacheFilePathFrom(uri);
            try
            {
                var downloadCacheEntry = new DownloadCacheEntry(path);
                var serializedDownloadCacheEntry = _jsonSerializer.Serialize(downloadCacheEntry);
                // Overwrites any previous entry for the same URI and stamps it with the current
                // UTC time.
                _fileManager.WriteAllText(cacheFilePath, serializedDownloadCacheEntry);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not store download cache ({uri} - {path}) to {cacheFilePath}.", ex);
            }
        }

        public bool TryGetValue(Uri uri, out string path)
        {
            Prepare();

            var cacheFilePath = GetCacheFilePathFrom(uri);
            try
            {
                var isExist = _fileManager.FileExists(cacheFilePath);
                if (isExist)
                {
                    var serializedDownloadCacheEntry = _fileManager.ReadAllText(cacheFilePath);
                    var cachedEntry = _jsonSerializer.Deserialize<DownloadCacheEntry>(serializedDownloadCacheEntry);
                    path = cachedEntry.Path;
                    // Rewriting the entry refreshes its timestamp, so an entry in use does not
                    // expire during CleanUp.
                    AddOrUpdate(uri, path);
                }
                else
                {
                    path = null;
                }

                return isExist;
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not get download cache value (for key {uri}) from {cacheFilePath}.", ex);
                path = null;
                // A read or deserialization error, including a null entry failing on its Path, is
                // treated as a cache miss.
                return false;
            }
        }

        public void Remove(Uri uri)
        {
            Prepare();

            var cacheFilePath = GetCacheFilePathFrom(uri);
            try
            {
                _fileManager.DeleteFile(cacheFilePath);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not remove cache (for key {uri}) from {cacheFilePath}.", ex);
            }
        }

        public void CleanUp()
        {
            Prepare();

            // Each entry file is checked and removed independently, so one bad file does not stop
            // the rest.
            _fileManager.GetFiles(_downloadCacheFolderPath, CacheFileSearchPattern, false).ForEach(CleanUpIfExpired);
        }

        /// <summary>
        /// Creates the cache folder on demand; a failure is only logged, so the caller continues
        /// and any following file error is handled where it occurs.
        /// </summary>
        private void Prepare()
        {
            try
            {
                if (!_fileManager.DirectoryExists(_downloadCacheFolderPath))
                {
                    _fileManager.CreateDirectory(_downloadCacheFolderPath);
                }
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not create download cache folder: {_downloadCacheFolderPath}", ex);
            }
        }

        private void CleanUpIfExpired(string cacheFilePath)
        {
            DownloadCacheEntry cachedEntry;
            try
            {
                var serializedDownloadCacheEntry = _fileManager.ReadAllText(cacheFilePath);
                cachedEntry = _jsonSerializer.Deserialize<DownloadCacheEntry>(serializedDownloadCacheEntry);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not read download cache entry: {cacheFilePath}", ex);
                return;
            }
            // Unreadable entries stay on disk; a null entry or one younger than the expiration is
            // kept. With a seven-day expiration, an entry last touched eight days ago passes this
            // check and is deleted.
            if (cachedEntry == null || cachedEntry.LivingTime < _downloadCacheExpiration)
            {
                return;
            }

            try
            {
                // The data file is deleted before the entry, so if that delete throws, the entry
                // remains and is tried again on the next CleanUp.
                _fileManager.DeleteFile(cachedEntry.Path);
                _fileManager.DeleteFile(cacheFilePath);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not clean up download cache files: {cachedEntry.Path}, {cacheFilePath}", ex);
            }
        }

        private string GetCacheFilePathFrom(Uri uri)
        {
            var cacheFileName = GetCacheFileNameFrom(uri);
            return Path.Combine(_downloadCacheFolderPath, cacheFileName);
        }

        private string GetCacheFileNameFrom(Uri uri)
        {
            var text = uri.ToString();
            var utf8Bytes = Encoding.UTF8.GetBytes(text);

            var hashBytes = _hashAlgorithm.ComputeHash(utf8Bytes);

            // Each hash byte becomes two uppercase hex digits, e.g. bytes 0x0A and 0xFF give
            // "0AFF", followed by the extension.
            return string.Concat(hashBytes.Select(b => b.ToString("X2"))) + CacheFileExtension;
        }

        #endregion

        #region DownloadCacheEntry

        [DataContract]
        private class DownloadCacheEntry
        {
            #region Properties

            [DataMember]
            public DateTime LastAccessTime { get; }
            [DataMember]
            public string Path { get; }
            /// <summary>
            /// Age since last access; both times are UTC.
            /// </summary>
            public TimeSpan LivingTime => DateTime.UtcNow - LastAccessTime;

            #endregion

            #region Contructors

            public DownloadCacheEntry(string path)
            {
                LastAccessTime = DateTime.UtcNow;
                Path = path;
            }

            /// <summary>
            /// Marks this constructor for Json.NET, so deserialized entries keep their stored
            /// LastAccessTime instead of the current time.
            /// </summary>
            [Newtonsoft.Json.JsonConstructor]
            private DownloadCacheEntry(DateTime lastAccessTime, string path)
            {
                LastAccessTime = lastAccessTime;
                Path = path;
            }

            #endregion
        }

        #endregion
    }
}
