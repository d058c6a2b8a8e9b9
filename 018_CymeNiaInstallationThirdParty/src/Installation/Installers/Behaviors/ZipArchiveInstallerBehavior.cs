/*
 * Archive behavior for zip files: ZipFile.ExtractToDirectory unpacks into the fresh folder chosen
 * by the base class and creates it if needed.
 */
using System.IO.Compression;

namespace CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors
{
    internal sealed class ZipArchiveInstallerBehavior : ArchiveInstallerBehavior
    {
        public ZipArchiveInstallerBehavior(string setupInsideArchivePath)
            : base(setupInsideArchivePath)
        {
        }

        protected override void ExtractArchive(string filepath, string extractTo)
        {
            ZipFile.ExtractToDirectory(filepath, extractTo);
        }
    }
}
