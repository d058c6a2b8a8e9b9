/*
 * Declares how feedback text and attachments become the issue payload sent to the server.
 */
using System.Collections.Generic;

namespace CymeNia.MantisBT.DataContracts.Factories
{
  public interface IIssueDataContractFactory
  {
    IssueDataContract CreateFrom(
      string summary,
      string description,
      IReadOnlyCollection<FeedbackAttachment> attachments);
  }
}
