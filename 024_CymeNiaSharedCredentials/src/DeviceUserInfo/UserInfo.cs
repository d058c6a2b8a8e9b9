/*
 * Describes a device user. The storage serializes the whole object to JSON, so its nested info
 * objects are saved and restored together.
 */
namespace CymeNia.SharedCredentials.DeviceUserInfo
{
    public sealed class UserInfo
    {
        public int Id { get; set; }

        public string Username { get; set; }

        public UserTypeInfo TypeInfo { get; set; }

        public BuildingInfo BuildingInfo { get; set; }

        public ManagementCompanyInfo ManagementCompanyInfo { get; set; }

        public UnitInfo UnitInfo { get; set; }

        public OccupancyInfo OccupancyInfo { get; set; }
    }
}
