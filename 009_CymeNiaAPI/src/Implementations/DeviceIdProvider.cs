/*
 * Stores the device id that ApiServiceBase sends as header and query parameter.
 */
using CymeNia.API.Interfaces;
using CymeNia.Common.Annotations;

namespace CymeNia.API.Implementations
{
	[UsedImplicitly]
	public class DeviceIdProvider : IDeviceIdProvider
	{
		public string DeviceId { get; set; }
	}
}
