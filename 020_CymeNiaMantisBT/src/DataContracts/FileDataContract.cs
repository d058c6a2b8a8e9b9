/*
 * Carries one attachment as a file name plus its content as a string.
 */
using System.Runtime.Serialization;

namespace CymeNia.MantisBT.DataContracts
{
  [DataContract]
  public class FileDataContract
  {
    [DataMember(Name = "name")]
    public string Name { get; set; }
    [DataMember(Name = "content")]
    public string Content { get; set; }
  }
}
