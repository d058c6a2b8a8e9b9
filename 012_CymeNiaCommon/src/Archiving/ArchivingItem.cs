#region Using Directives

using System.IO;

#endregion

namespace CymeNia.Common.Archiving
{
    /// <summary>
    /// Represents an item that needs to be added to an archive
    /// </summary>
    public sealed class ArchivingItem
    {
        #region Properties

        /// <summary>
        /// Item's stream that will be archived
        /// </summary>
        public Stream Stream { get; }

        /// <summary>
        /// Item's name that identifies it in the archive and is used when unpacking an archive
        /// </summary>
        public string FileName { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchivingItem"/> class.
        /// </summary>
        /// <param name="stream">Item's stream that will be archived</param>
        /// <param name="fileName">Item's name that identifies it in the archive and is used when unpacking an archive</param>
        public ArchivingItem(Stream stream, string fileName)
        {
            // Neither argument is checked. The stream reference is kept as given, so the same
            // stream object is the one that later gets archived.
            Stream = stream;
            FileName = fileName;
        }

        #endregion
    }
}
