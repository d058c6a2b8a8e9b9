/*
 * Synchronous network probes for the local machine: whether a TCP port is free, whether an address
 * belongs to this host, and whether an address answers a ping.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.InternetUtilities
{
    public static class SocketUtility
    {
        #region Public Methods
        public static bool CheckIsPortAvailable(int port)
        {
            // Only active TCP listeners count, on any local address. A listener on 8080 makes port
            // 8080 unavailable, while a UDP socket on that port does not.
            return GetActiveListeners().All(endPoint => endPoint.Port != port);
        }

        public static bool CheckIfIpAddressIsLocal(IPAddress ipAddress)
        {
            try
            {
                // Loopback addresses return true without a DNS lookup. Otherwise the host's own
                // resolved addresses are searched, and a lookup failure gives false.
                if (IPAddress.IsLoopback(ipAddress)) return true;

                var thisHost = Dns.GetHostName();

                var hostAddresses = Dns.GetHostAddresses(thisHost);

                return hostAddresses.Contains(ipAddress);
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;
                return false;
            }            
        }

        public static bool Ping(IPAddress ipAddress)
        {
            try
            {
                var ping = new Ping();
                // Blocks the calling thread until a reply arrives or the ping times out.
                var pingResult =    ping.Send(ipAddress);

                return (pingResult != null && pingResult.Status == IPStatus.Success);
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;
                return false;
            }            
        }
        #endregion

        #region Private Methods

        private static IPEndPoint[] GetActiveListeners()
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
        }
        #endregion
    }
}
