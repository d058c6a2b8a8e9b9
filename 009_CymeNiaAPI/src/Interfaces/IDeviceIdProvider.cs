/*
 * Exposes a settable device id, read whenever ApiServiceBase builds a client.
 */
namespace CymeNia.API.Interfaces
{
	public interface IDeviceIdProvider
	{
		string DeviceId { get; set;  }
	}
}
