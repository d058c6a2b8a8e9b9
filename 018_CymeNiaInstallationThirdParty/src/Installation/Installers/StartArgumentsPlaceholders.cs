/*
 * Tokens allowed in start arguments; this one names the archive extraction folder.
 */
namespace CymeNia.Installation.ThirdParty.Installation.Installers
{
    internal static class StartArgumentsPlaceholders
    {
        public const string ArchiveExtractionFolderPlaceholder = "[ARCHIVE_EXTRACTION_FOLDER]";
    }
}
