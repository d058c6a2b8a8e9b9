/*
 * Pairs a file name with raw bytes, which the factory base64-encodes for upload.
 */
namespace CymeNia.MantisBT
{
  public sealed class FeedbackAttachment
  {
    public string FileName { get; }
    public byte[] Content { get; }

    public FeedbackAttachment(string fileName, byte[] content)
    {
      FileName = fileName;
      Content = content;
    }
  }
}
