using System;
using System.Threading.Tasks;

namespace CymeNia.Common.InternetUtilities
{
    public interface INetworkManager
    {
        event EventHandler<NetworkAvailabilityChangedEventArgs> AvailabilityChanged;

        Task<bool> CheckForInternetAvailabilityAsync();

        void RecheckInternetAvailability();
    }
}
