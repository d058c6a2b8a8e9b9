/*
 * Holds one process-wide tracker in a settable static property; it stays null until something
 * assigns it.
 */
using CymeNia.UniversalInstaller.UI.Interfaces;

namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    public static class TrackerContext
    {
        public static IUserInteractionTracker Current { get; set; }
    }
}
