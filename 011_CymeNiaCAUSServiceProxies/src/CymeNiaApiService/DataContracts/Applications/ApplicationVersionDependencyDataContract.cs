/*
 * Serializable dependency of one application version on another application, bounded by a minimum
 * and maximum version id of that application. UpdateApplicationVersionDependencyAsync takes the
 * ApplicationVersionId and DependsOnApplicationId pair as separate arguments alongside this
 * contract. The parameterless constructor pairs with the setters, and the four-argument one sets
 * every member.
 */
using System.Runtime.Serialization;
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications
{
  [DataContract]
  public sealed class ApplicationVersionDependencyDataContract
  {
    [DataMember]
    public int ApplicationVersionId { get; set; }

    [DataMember]
    public int DependsOnApplicationId { get; set; }

    [DataMember]
    public int MinDependsOnVersionId { get; set; }

    [DataMember]
    public int MaxDependsOnVersionId { get; set; }

    [UsedImplicitly]
    public ApplicationVersionDependencyDataContract()
    {
    }

    public ApplicationVersionDependencyDataContract(int applicationVersionId, int dependsOnApplicationId, int minDependsOnVersionId, int maxDependsOnVersionId)
    {
      ApplicationVersionId = applicationVersionId;
      DependsOnApplicationId = dependsOnApplicationId;
      MinDependsOnVersionId = minDependsOnVersionId;
      MaxDependsOnVersionId = maxDependsOnVersionId;
    }
  }
}
