/*
 * Contract with a separate Initialize step and a handler that takes an exception and returns one
 * ExceptionHandlingStatus outcome.
 */
namespace CymeNia.HockeyApp.CrashReportEnhancement
{
    using System;


    public interface IExceptionLogManager
    {
        void Initialize();

        ExceptionHandlingStatus HandleException(Exception ex);
    }
}
