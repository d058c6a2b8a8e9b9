using System.Net;
using System.Threading.Tasks;

namespace CymeNia.Common.InternetUtilities
{
    public interface IIpAddressAvailabilityChecker
    {
        Task<bool> CheckIpAddressIsAvailableAsync(IPAddress ipAddress);
    }
}
