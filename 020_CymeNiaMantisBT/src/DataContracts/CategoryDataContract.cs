/*
 * Serializes a category reference as a JSON object holding only its id.
 */
using System.Runtime.Serialization;

namespace CymeNia.MantisBT.DataContracts
{
  [DataContract]
  public class CategoryDataContract
  {
    [DataMember(Name = "id")]
    public int Id { get; set; }
  }
}
