/*
 * Adds TLS 1.1 and 1.2 to the process-wide ServicePointManager protocol set and keeps the
 * protocols already enabled. Connections opened afterwards may use them. A failure is logged
 * instead of reaching the caller.
 */
using System;
using System.Net;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using SecurityProtocolType = System.Net.SecurityProtocolType;

namespace CymeNia.Common.InternetUtilities
{
    public static class NetworkUtilities
    {
        public static void EnableModernTlsSupport ()
        {
            try
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            catch (Exception ex)
            {
                if (!ex.IsCatchableExceptionType()) throw;

                LoggerContext.Current.LogError("Failed to enable Tls11 and Tls12 protocol versions support.", ex);
            }
        }
    }
}
