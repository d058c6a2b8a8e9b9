/*
 * Turns the claims returned at authentication into a UserInfo. The sub and preferred_username
 * claims give the user id and username. The user_type claim, and the optional management_company,
 * unit_occupancy, physical_unit and property claims, each carry a JSON object with an id and a
 * name. Each of these is deserialized into the private EntityDataContract and copied into the
 * matching info object.
 */
using System.Collections.Generic;
using System.Linq;

using CymeNia.Common.Annotations;
using CymeNia.Common.Serializers;
using CymeNia.SharedCredentials.DeviceUserInfo;

using System.Runtime.Serialization;
using System.Security.Claims;

namespace CymeNia.CAUS.DeviceIdentification.Authentication
{
    public interface IDeviceUserInfoBuilder
    {
        UserInfo BuildUserInfo(IReadOnlyCollection<Claim> claims);
    }

    [UsedImplicitly]
    public sealed class DeviceUserInfoBuilder : IDeviceUserInfoBuilder
    {
        /// <summary>
        /// Shape of the JSON inside the object-valued claims; for example {"id": 7, "name": "A"}
        /// gives Id 7 and Name "A".
        /// </summary>
        [DataContract]
        private sealed class EntityDataContract
        {
            [DataMember(Name = "id")]
            public int Id { get; set; }

            [DataMember(Name = "name")]
            public string Name { get; set; }
        }

        private readonly IJsonSerializer _jsonSerializer;

        public DeviceUserInfoBuilder(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public UserInfo BuildUserInfo(IReadOnlyCollection<Claim> claims)
        {
            var userInfo = new UserInfo();

            // required common claims
            var subClaim = claims.Single(c => c.Type == "sub");
            // Single throws when sub is absent or appears twice, and int.Parse throws unless the
            // value is an integer; for example "42" gives Id 42.
            userInfo.Id = int.Parse(subClaim.Value);

            var preferredUsernameClaim = claims.Single(c => c.Type == "preferred_username");
            userInfo.Username = preferredUsernameClaim.Value;

            // required building claims
            var userTypeClaim = claims.Single(c => c.Type == "user_type");
            // user_type is required like the common claims, because Single throws if it is absent
            // or repeated, so no UserInfo is built without a type.
            var userTypeDataContract = _jsonSerializer.Deserialize<EntityDataContract>(userTypeClaim.Value);
            userInfo.TypeInfo = new UserTypeInfo
            {
                Id = userTypeDataContract.Id,
                Name = userTypeDataContract.Name
            };

            // optional building claims
            Claim managementCompanyClaim = claims.SingleOrDefault(c => c.Type == "management_company");
            // SingleOrDefault leaves an optional info property unset when its claim is missing,
            // but it still throws if that claim appears more than once.
            if (managementCompanyClaim != null)
            {
                var managementCompanyDataContract = _jsonSerializer.Deserialize<EntityDataContract>(managementCompanyClaim.Value);
                userInfo.ManagementCompanyInfo = new ManagementCompanyInfo
                {
                    Id = managementCompanyDataContract.Id,
                    Name = managementCompanyDataContract.Name
                };
            }

            var occupancyClaim = claims.SingleOrDefault(c => c.Type == "unit_occupancy");
            if (occupancyClaim != null)
            {
                var occupancyDataContract = _jsonSerializer.Deserialize<EntityDataContract>(occupancyClaim.Value);
                userInfo.OccupancyInfo = new OccupancyInfo
                {
                    Id = occupancyDataContract.Id,
                    Name = occupancyDataContract.Name
                };
            }

            var unitClaim = claims.SingleOrDefault(c => c.Type == "physical_unit");
            if (unitClaim != null)
            {
                var unitDataContract = _jsonSerializer.Deserialize<EntityDataContract>(unitClaim.Value);
                userInfo.UnitInfo = new UnitInfo
                {
                    Id = unitDataContract.Id,
                    Name = unitDataContract.Name
                };
            }

            var propertyClaim = claims.SingleOrDefault(c => c.Type == "property");
            if (propertyClaim != null)
            {
                // The property claim fills BuildingInfo.
                var buildingDataContract = _jsonSerializer.Deserialize<EntityDataContract>(propertyClaim.Value);
                userInfo.BuildingInfo = new BuildingInfo
                {
                    Id = buildingDataContract.Id,
                    Name = buildingDataContract.Name
                };
            }

            return userInfo;
        }
    }
}
