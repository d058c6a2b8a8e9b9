/*
 * Files feedback as an issue and yields whether the submission succeeded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CymeNia.MantisBT
{
  public interface IMantisBTClient
  {
    Task<bool> SendFeedbackAsync(string summary, string description,
      IReadOnlyCollection<FeedbackAttachment> attachments);
  }
}
