/*
 * Declares one event, raised when user activity is detected.
 */
using System;

namespace CymeNia.Common.UserActivityTracking
{
    public interface IUserActivityDetector
    {
        event EventHandler UserActivityDetected;
    }
}
