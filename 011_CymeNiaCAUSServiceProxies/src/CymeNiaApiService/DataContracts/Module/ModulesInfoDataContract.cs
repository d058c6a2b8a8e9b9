/*
 * Holds the response of the Properties?$select=KeyLink query; GetKeyLinkModuleAsync returns its
 * KeyLink, or null when absent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Module
{
    [DataContract]
    [SuppressMessage("Microsoft.Performance", "CA1812: UnusedClass", Justification = "Used in deserialization")]
    public sealed class ModulesInfoDataContract
    {
        [DataMember]
        public ModuleDataContract KeyLink { get; set; }
    }
}
