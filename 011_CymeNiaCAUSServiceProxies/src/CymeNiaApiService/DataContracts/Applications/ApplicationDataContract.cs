/*
 * Serializable application record exchanged with the API; both version ids are nullable, so a
 * record may carry no minimum or current version.
 */
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications
{
  [DataContract]
  public sealed class ApplicationDataContract
  {
    [DataMember]
    public int Id { get; set; }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public int? MinVersionId { get; set; }

    [DataMember]
    public int? CurrentVersionId { get; set; }

    [DataMember]
    public bool IsActive { get; set; }
  }
}
