using System;

namespace CymeNia.Common.DownloadManagement
{
    public interface IDownloadCache
    {
        void AddOrUpdate(Uri uri, string path);

        bool TryGetValue(Uri uri, out string path);

        void Remove(Uri uri);

        void CleanUp();
    }
}
