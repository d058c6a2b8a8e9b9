/*
 * Generic envelope for list responses whose items sit under a Value member, for any item type.
 */
using CymeNia.Common.Annotations;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts
{
  [DataContract]
  public sealed class GetCollectionDataContract<T>
  {
    [DataMember]
    public List<T> Value { get; [UsedImplicitly] set; }
  }
}
