/*
 * Base for installers delivered as archives. PrepareDownloadedFile unpacks the download into a new
 * archive_<guid> folder under the temp path, remembers that folder and returns the setup path
 * inside it. PrepareArguments swaps the folder placeholder for that folder and
 * RemoveTemporaryFiles deletes it, so both depend on PrepareDownloadedFile having run first.
 * Subclasses supply only the extraction step.
 */
using System;
using System.IO;

namespace CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors
{
    internal abstract class ArchiveInstallerBehavior : IInstallerBehavior
    {
        private readonly string _setupInsideArchivePath;
        private string? _extractionFolder;

        protected ArchiveInstallerBehavior(string setupInsideArchivePath)
        {
            _setupInsideArchivePath = setupInsideArchivePath;
        }

        string IInstallerBehavior.PrepareDownloadedFile(string filepath)
        {
            var tempPath = Path.GetTempPath();
            _extractionFolder = Path.Combine(tempPath, $"archive_{Guid.NewGuid()}");
            ExtractArchive(filepath, _extractionFolder);

            return Path.Combine(_extractionFolder, _setupInsideArchivePath);
        }

        string IInstallerBehavior.PrepareArguments(string startProcessArguments)
        {
            startProcessArguments = startProcessArguments.Replace(StartArgumentsPlaceholders.ArchiveExtractionFolderPlaceholder, _extractionFolder);
            return startProcessArguments;
        }

        void IInstallerBehavior.RemoveTemporaryFiles()
        {
            Directory.Delete(_extractionFolder!, true);
        }

        protected abstract void ExtractArchive(string filepath, string extractTo);
    }
}
