/*
 * Handles installers downloaded as one file. PrepareDownloadedFile renames the temp download to
 * the .msi or .exe extension given by SingleFileTypeProvider and remembers the new path. Arguments
 * pass through unchanged, and RemoveTemporaryFiles deletes the renamed file, so it must follow
 * PrepareDownloadedFile.
 */
using System;
using System.IO;

namespace CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors
{
    internal sealed class SingleFileInstallerBehavior : IInstallerBehavior
    {
        private readonly string _fileExtension;

        private string? _filePath;

        public SingleFileInstallerBehavior(SingleFileType singleFileType)
        {
            _fileExtension = SingleFileTypeProvider.GetFileExtension(singleFileType);
        }

        string IInstallerBehavior.PrepareDownloadedFile(string filePath)
        {
            _filePath = ChangeFileExtension(filePath, _fileExtension);
            return _filePath;
        }

        string IInstallerBehavior.PrepareArguments(string startProcessArguments) => startProcessArguments;

        void IInstallerBehavior.RemoveTemporaryFiles()
        {
            File.Delete(_filePath!);
        }

        private static string ChangeFileExtension(string filePath, string newExtension)
        {
            // Path.ChangeExtension adds the dot itself, so tmp3A.tmp with "msi" becomes tmp3A.msi;
            // File.Move then throws if that name already exists.
            string newFilePath = Path.ChangeExtension(filePath, newExtension);
            File.Move(filePath, newFilePath);
            return newFilePath;
        }
    }

    internal static class SingleFileTypeProvider
    {
        public static string GetFileExtension(SingleFileType singleFileType)
        {
            switch (singleFileType)
            {
                case SingleFileType.Msi:
                    return "msi";
                case SingleFileType.Exe:
                    return "exe";
                // Any SingleFileType other than Msi or Exe throws while the behavior is being
                // constructed.
                default:
                    throw new ArgumentOutOfRangeException(nameof(singleFileType), singleFileType, null);
            }
        }
    }
}
