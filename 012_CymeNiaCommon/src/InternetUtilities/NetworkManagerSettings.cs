/*
 * Default availability targets: two public web sites and no IP addresses. NetworkManager's ping
 * stage therefore returns false at once, and availability rests on the site requests. Each read
 * builds new arrays.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.InternetUtilities
{
    [UsedImplicitly]
    public class NetworkManagerSettings : INetworkManagerSettings
    {
        #region Implementation of INetworkManagerSettings

        public IReadOnlyCollection<Uri> AvailabilityCheckSites
        {
            get { return new[] { new Uri("http://www.microsoft.com"), new Uri("http://www.google.com") }; }
        }

        public IReadOnlyCollection<IPAddress> AvailabilityCheckIpAddresses
        {
            get { return new IPAddress[0]; }
        }

        #endregion
    }
}
