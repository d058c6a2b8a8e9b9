/*
 * Id and name pair for a unit, nested inside serialized UserInfo.
 */
namespace CymeNia.SharedCredentials.DeviceUserInfo
{
    public sealed class UnitInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
