/*
 * Serializes a project reference as a JSON object holding only its id.
 */
using System.Runtime.Serialization;

namespace CymeNia.MantisBT.DataContracts
{
  [DataContract]
  public class ProjectDataContract
  {
    [DataMember(Name = "id")]
    public int Id { get; set; }
  }
}
