/*
 * Holds the issue body that is serialized to JSON and posted. The DataMember names give the
 * lower-case keys the server receives.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CymeNia.MantisBT.DataContracts
{
  [DataContract]
  public class IssueDataContract
  {
    [DataMember(Name = "summary")]
    public string Summary { get; set; }

    [DataMember(Name = "description")]
    public string Description { get; set; }

    /// <summary>
    /// Nested objects serialize with only an id, giving a body shaped like summary, description,
    /// project {id}, category {id} and files [{name, content}].
    /// </summary>
    [DataMember(Name = "project")]
    public ProjectDataContract Project { get; set; }

    [DataMember(Name = "category")]
    public CategoryDataContract Category { get; set; }

    [DataMember(Name = "files")]
    public IReadOnlyCollection<FileDataContract> Files { get; set; }

    public IssueDataContract(
      string summary,
      string description,
      ProjectDataContract project,
      CategoryDataContract category,
      IReadOnlyCollection<FileDataContract> files)
    {
      Summary = summary;
      Description = description;
      Project = project;
      Category = category;
      Files = files;
    }
  }
}
