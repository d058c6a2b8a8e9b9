/*
 * Deserialized KeyLink module entry; IsActive is the only data member this contract takes from the
 * service response.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Module
{
    [DataContract]
    [SuppressMessage("Microsoft.Performance", "CA1812: UnusedClass", Justification = "Used in deserialization")]
    public sealed class ModuleDataContract
    {
        [DataMember]
        public bool IsActive { get; set; }
    }
}
