/*
 * Availability targets of one web site and one IP address. NetworkManager pings the address first,
 * so the site is requested only when the ping fails. Each read builds new arrays.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.InternetUtilities
{
    [UsedImplicitly]
    public class BlNetworkManagerSettings : INetworkManagerSettings
    {
        #region Implementation of INetworkManagerSettings

        public IReadOnlyCollection<Uri> AvailabilityCheckSites
        {
            get { return new[] { new Uri("http://status-portal.example") }; }
        }

        public IReadOnlyCollection<IPAddress> AvailabilityCheckIpAddresses
        {
            get { return new[] { IPAddress.Parse("203.0.113.10") }; }
        }

        #endregion
    }
}
