/*
 * Response wrapper whose single Value string holds the device id GetNewDeviceIdAsync returns.
 */
using System.Runtime.Serialization;
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Devices
{
    [DataContract]
  public sealed class GetNewDeviceIdResponseDataContract
  {
    [DataMember]
    public string Value { get; [UsedImplicitly] set; }
  }
}
