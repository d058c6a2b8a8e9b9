/*
 * Immutable request body for UpdateApplicationAsync; unlike ApplicationDataContract, neither
 * version id can be null here.
 */
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications
{
  [DataContract]
  public sealed class UpdateApplicationDataContract
  {
    [DataMember]
    public int MinVersionId { get; }

    [DataMember]
    public int CurrentVersionId { get; }

    public UpdateApplicationDataContract(int minVersionId, int currentVersionId)
    {
      MinVersionId = minVersionId;
      CurrentVersionId = currentVersionId;
    }
  }
}
