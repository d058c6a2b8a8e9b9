/*
 * Internal request body holding a user agent and a name, serialized under the keys userAgent and
 * name; the constructor sets both.
 */
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Devices
{
  [DataContract]
  internal class GetNewDeviceIdRequestDataContract
  {
    [DataMember(Name = "userAgent")]
    public string UserAgent { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    public GetNewDeviceIdRequestDataContract(string userAgent, string name)
    {
        UserAgent = userAgent;
        Name = name;
    }
  }
}
