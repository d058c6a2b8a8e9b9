namespace CymeNia.Reporting.Attachments
{
    /// <summary>
    /// Contains report attachment data.
    /// </summary>
    public sealed class ReportAttachment
    {
        /// <summary>
        /// Gets attachment file name.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Gets attachment file data.
        /// </summary>
        public byte[] Content { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportAttachment"/> class.
        /// </summary>
        /// <param name="fileName">Attachment file name.</param>
        /// <param name="content">Attachment file contents.</param>
        public ReportAttachment(string fileName, byte[] content)
        {
            // Content keeps the given array reference, so changes made to that array by the caller
            // show through here.
            FileName = fileName;
            Content = content;
        }
    }
}
