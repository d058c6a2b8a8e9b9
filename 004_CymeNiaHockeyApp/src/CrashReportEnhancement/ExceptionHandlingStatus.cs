/*
 * The three outcomes of handling an exception: a new crash, a repeated crash, or stopped handling.
 */
namespace CymeNia.HockeyApp.CrashReportEnhancement
{
    public enum ExceptionHandlingStatus
    {
        NewCrash,
        DuplicateCrash,
        HandlingStopped
    }
}
