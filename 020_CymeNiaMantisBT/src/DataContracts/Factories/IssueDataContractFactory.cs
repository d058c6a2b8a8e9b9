/*
 * Turns a summary, description and attachments into an issue payload. It stamps the payload with
 * the configured project and category ids and converts each attachment into a named,
 * base64-encoded file entry.
 */
using System.Collections.Generic;
using System.Linq;
using CymeNia.MantisBT.Configuration;

namespace CymeNia.MantisBT.DataContracts.Factories
{
  public class IssueDataContractFactory : IIssueDataContractFactory
  {
    private readonly IMantisBTConfiguration _mantisBTConfiguration;

    public IssueDataContractFactory(IMantisBTConfiguration mantisBTConfiguration)
    {
      _mantisBTConfiguration = mantisBTConfiguration;
    }

    public IssueDataContract CreateFrom(
      string summary,
      string description,
      IReadOnlyCollection<FeedbackAttachment> attachments)
    {
      var project =
        CreateProject(_mantisBTConfiguration.ProjectId);

      var category =
        CreateCategory(_mantisBTConfiguration.CategoryId);

      // ToList encodes every attachment now, so the payload holds finished strings; a null
      // collection makes Select throw ArgumentNullException.
      var files = attachments
        .Select(CreateFile)
        .ToList();

      return new IssueDataContract(summary, description, project, category, files);
    }

    private ProjectDataContract CreateProject(int id)
    {
      return new ProjectDataContract
      {
        Id = id
      };
    }

    private CategoryDataContract CreateCategory(int id)
    {
      return new CategoryDataContract
      {
        Id = id
      };
    }

    /// <summary>
    /// Bytes {1, 2, 3} become "AQID"; a null Content makes ToBase64String throw.
    /// </summary>
    private static FileDataContract CreateFile(FeedbackAttachment attachment)
    {
      return new FileDataContract
      {
        Name = attachment.FileName,
        Content = System.Convert.ToBase64String(attachment.Content)
      };
    }

  }
}
