/*
 * Fans every write call out to each logger in the collection, in its enumeration order and with
 * the arguments unchanged. The two read calls go to the main logger alone. The main logger
 * receives writes only if it is also in the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

namespace CymeNia.Common.Logger
{
    [UsedImplicitly]
    public class CompositeLogger : ILogger
    {
        /// <summary>
        /// Answers GetLogContent and GetLogFileName only; no write call is sent to it directly.
        /// </summary>
        private readonly ILogger _mainLogger;
        private readonly IReadOnlyCollection<ILogger> _loggers;

        public CompositeLogger(ILogger mainLogger, IReadOnlyCollection<ILogger> loggers)
        {
            _mainLogger = mainLogger;
            _loggers = loggers;
        }

        public Stream GetLogContent()
        {
            // Returns only the main logger's content; output from the other loggers is not merged
            // in.
            return _mainLogger.GetLogContent();
        }

        public string GetLogFileName()
        {
            return _mainLogger.GetLogFileName();
        }

        /// <summary>
        /// Formatting of message with parameters is left to each receiving logger.
        /// </summary>
        public void LogTrace(string message, params object[] parameters)
        {
            _loggers.ForEach(logger => logger.LogTrace(message, parameters));
        }

        public void LogTrace(string message, Exception ex)
        {
            _loggers.ForEach(logger => logger.LogTrace(message, ex));
        }

        public void Log(string message, params object[] parameters)
        {
            _loggers.ForEach(logger => logger.Log(message, parameters));
        }

        public void LogWarning(string message, params object[] parameters)
        {
            _loggers.ForEach(logger => logger.LogWarning(message, parameters));
        }

        public void LogWarning(string message, Exception ex)
        {
            _loggers.ForEach(logger => logger.LogWarning(message, ex));
        }

        public void LogError(string message, params object[] parameters)
        {
            _loggers.ForEach(logger => logger.LogError(message, parameters));
        }

        public void LogError(string message, Exception ex)
        {
            _loggers.ForEach(logger => logger.LogError(message, ex));
        }

        public void LogFatalError(string message, Exception ex)
        {
            _loggers.ForEach(logger => logger.LogFatalError(message, ex));
        }
    }
}
