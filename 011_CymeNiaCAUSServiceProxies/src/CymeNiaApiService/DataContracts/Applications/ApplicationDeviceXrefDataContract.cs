/*
 * Serializable link between one application and one device, holding a version ceiling, the
 * installed version and three timestamps. The parameterless constructor pairs with the setters for
 * filling a record member by member. The full constructor sets every member at once, for callers
 * building a record to hand to CreateApplicationDeviceXrefAsync or
 * UpdateApplicationDeviceXrefAsync.
 */
using System;
using System.Runtime.Serialization;
using CymeNia.Common.Annotations;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications
{
  [DataContract]
  public sealed class ApplicationDeviceXrefDataContract
  {
    [DataMember]
    public int ApplicationId { get; [UsedImplicitly] set; }

    [DataMember]
    public Guid DeviceId { get; [UsedImplicitly] set; }

    [DataMember]
    public int MaxVersionId { get; set; }

    [DataMember]
    public int InstalledVersionId { get; set; }

    /// <summary>
    /// The wire name drops the Utc suffix, so payloads use LastInstallDate, and likewise CreateDate
    /// and ChangeDate below.
    /// </summary>
    [DataMember(Name = "LastInstallDate")]
    public DateTime LastInstallDateUtc { get; set; }

    [DataMember(Name = "CreateDate")]
    public DateTime CreateDateUtc { get; [UsedImplicitly] set; }

    [DataMember(Name = "ChangeDate")]
    public DateTime ChangeDateUtc { get; [UsedImplicitly] set; }

    [UsedImplicitly]
    public ApplicationDeviceXrefDataContract()
    {
    }
    
    public ApplicationDeviceXrefDataContract(int applicationId, Guid deviceId, int maxVersionId, int installedVersionId, DateTime lastInstallDateUtc, DateTime createDateUtc, DateTime changeDateUtc)
    {
      ApplicationId = applicationId;
      DeviceId = deviceId;
      MaxVersionId = maxVersionId;
      InstalledVersionId = installedVersionId;
      LastInstallDateUtc = lastInstallDateUtc;
      CreateDateUtc = createDateUtc;
      ChangeDateUtc = changeDateUtc;
    }
  }
}
