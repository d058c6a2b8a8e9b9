/*
 * Declares an adjustable inactivity interval, the current activity state, and events for activity
 * and inactivity.
 */
using System;

namespace CymeNia.Common.UserActivityTracking
{
    public interface IUserInactivityDetector
    {
        TimeSpan InactivityDetectionInterval { get; set; }

        bool IsUserActive { get; }

        event EventHandler ActivityDetected;

        event EventHandler InactivityDetected;
    }
}
