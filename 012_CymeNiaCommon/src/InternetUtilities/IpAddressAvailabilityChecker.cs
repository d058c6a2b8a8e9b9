/*
 * Tests one address with an ICMP ping and reports true only on a Success reply.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.InternetUtilities
{
    [UsedImplicitly]
    public sealed class IpAddressAvailabilityChecker : IIpAddressAvailabilityChecker
    {
        #region Implementation of IIpAddressAvailabilityChecker

        public async Task<bool> CheckIpAddressIsAvailableAsync(IPAddress ipAddress)
        {
            try
            {
                using (var pingSender = new Ping())
                {
                    var pingReply = await pingSender.SendPingAsync(ipAddress);

                    return pingReply != null && pingReply.Status == IPStatus.Success;
                }
            }
            catch (Exception ex)
            {
                // Failures such as a PingException or a null address become false, so callers get
                // a plain yes or no. Only fatal types are rethrown.
                if (!ex.IsCatchableExceptionType()) throw;
                return false;
            }
        }

        #endregion
    }
}
