using System;
using System.Collections.Generic;
using System.Net;

namespace CymeNia.Common.InternetUtilities
{
    public interface INetworkManagerSettings
    {
        IReadOnlyCollection<Uri> AvailabilityCheckSites { get; }

        IReadOnlyCollection<IPAddress> AvailabilityCheckIpAddresses { get; }
    }
}
