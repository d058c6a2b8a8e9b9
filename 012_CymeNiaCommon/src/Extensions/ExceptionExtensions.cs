/*
 * Classifies exceptions for catch blocks across the library: which ones may be swallowed, and
 * which signal network trouble.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.Threading;

namespace CymeNia.Common.Extensions
{
    public static class ExceptionExtensions
    {
        public static bool IsCatchableExceptionType(this Exception ex)
        {
            var type = ex.GetType();
            // These are exact type checks, so a subclass such as InsufficientMemoryException
            // counts as catchable.
            return type != typeof(StackOverflowException) &&
                   type != typeof(OutOfMemoryException) &&
                   type != typeof(ThreadAbortException) && 
                   type != typeof(BadImageFormatException);
        }

        public static bool IsInternetCommunicationIssueException(this Exception e)
        {
            var exceptionType = e.GetType();

            // Any CommunicationException subclass matches, but TimeoutException matches only by
            // exact type.
            return e is CommunicationException
                || exceptionType == typeof(TimeoutException);
        }

    }
}
