/*
 * Maps the user-info endpoint's JSON body. Every member name comes from ClaimNames, so changing a
 * constant changes both the expected JSON key and the resulting claim type. Most fields form id
 * and display-name pairs, and the service uses a name only when its matching id is non-empty.
 */
using System.Runtime.Serialization;

namespace CymeNia.API.Authentication.AuthenticationApiService.DataContracts
{
    [DataContract]
    internal sealed class GetUserInfoResponseDataContract
    {
        /// <summary>
        /// Added as the subject claim only when non-empty.
        /// </summary>
        [DataMember(Name = ClaimNames.Subject)]
        public string Subject { get; set; }

        [DataMember(Name = ClaimNames.PreferredUsername)]
        public string PreferredUsername { get; set; }

        [DataMember(Name = ClaimNames.UserTypeId)]
        public string UserTypeId { get; set; }

        [DataMember(Name = ClaimNames.UserTypeName)]
        public string UserTypeName { get; set; }

        [DataMember(Name = ClaimNames.ManagementCompanyId)]
        public string ManagementCompanyId { get; set; }

        [DataMember(Name = ClaimNames.ManagementCompanyName)]
        public string ManagementCompanyName { get; set; }

        [DataMember(Name = ClaimNames.UnitOccupancyId)]
        public string UnitOccupancyId { get; set; }

        [DataMember(Name = ClaimNames.UnitOccupancyName)]
        public string UnitOccupancyName { get; set; }

        [DataMember(Name = ClaimNames.PhysicalUnitId)]
        public string PhysicalUnitId { get; set; }

        [DataMember(Name = ClaimNames.PhysicalUnitName)]
        public string PhysicalUnitName { get; set; }

        [DataMember(Name = ClaimNames.PropertyId)]
        public string PropertyId { get; set; }

        [DataMember(Name = ClaimNames.PropertyName)]
        public string PropertyName { get; set; }
    }
}
