/*
 * Event data carrying a Microsoft.Win32 PowerModes value, fixed at construction.
 */
using System;
using Microsoft.Win32;

namespace CymeNia.Common.SystemUtilities
{
    public class PowerModeChangedEventArgs : EventArgs
    {
        public PowerModes Mode { get; }

        public PowerModeChangedEventArgs(PowerModes mode)
        {
            Mode = mode;
        }
    }
}
