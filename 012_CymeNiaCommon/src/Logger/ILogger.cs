/*
 * Declares the logging calls at trace, plain, warning, error and fatal levels, each taking a
 * message with either parameters or an exception, plus access to the log file's name and its
 * content as a stream.
 */
using System;
using System.IO;

namespace CymeNia.Common.Logger
{
    public interface ILogger
    {
        Stream GetLogContent();

        string GetLogFileName();

        void LogTrace(string message, params object[] parameters);

        void LogTrace(string message, Exception ex);

        void Log(string message, params object[] parameters);

        void LogWarning(string message, params object[] parameters);

        void LogWarning(string message, Exception ex);

        void LogError(string message, params object[] parameters);

        void LogError(string message, Exception ex);

        void LogFatalError(string message, Exception ex);
    }
}
