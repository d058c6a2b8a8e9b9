using System.Collections.Generic;
using System.IO;

namespace CymeNia.Common.FileSystemUtilities
{
    public interface IFileManager
    {
        bool FileExists(string path);

        bool DirectoryExists(string path);

        IReadOnlyCollection<string> GetFiles(string directoryPath, string searchPattern, bool isRecursive);

        IEnumerable<string> GetDirectories(string directoryPath);

        long GetFileSize(string path);

        string GetWindowsTempFileName();

        string ReadAllText(string path);

        void WriteAllText(string path, string text);

        byte[] ReadAllBytes(string path);

        Stream OpenRead(string path);

        void CreateDirectory(string path);

        void DeleteFile(string path);

        void DeleteDirectory(string path, bool isRecursive);

        void CopyFile(string sourcePath, string destinationPath, bool overwrite);

        void MoveFile(string sourcePath, string destinationPath, bool overwrite);

        void RemoveFileAttributes(string path, FileAttributes fileAttributes);

        void MarkFileForDeletionAfterReboot(string path);
    }
}
