/*
 * Extends the HockeyApp client contract with an exception handler that returns nothing to its
 * caller.
 */
namespace CymeNia.HockeyApp.CrashReportEnhancement
{
    using System;


    public interface IExcludingDuplicateCrashesHockeyAppClient : IHockeyAppClient
    {
        void HandleException(Exception ex);
    }
}
