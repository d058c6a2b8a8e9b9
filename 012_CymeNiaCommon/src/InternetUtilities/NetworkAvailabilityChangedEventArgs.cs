/*
 * Event data carrying the new availability, fixed at construction, for AvailabilityChanged
 * subscribers.
 */
using System;

namespace CymeNia.Common.InternetUtilities
{
    public sealed class NetworkAvailabilityChangedEventArgs : EventArgs
    {
        public bool IsAvailable { get; }

        public NetworkAvailabilityChangedEventArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }
    }
}
