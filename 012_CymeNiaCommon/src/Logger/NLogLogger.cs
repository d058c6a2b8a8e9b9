/*
 * Adapts one named NLog logger, "MainLogger" by default, to ILogger, mapping Log to Info and each
 * other method to the matching NLog level. It also reads back the current log file by rendering
 * the file name of the first configured file target.
 */
using System.IO;
using System.Linq;
using CymeNia.Common.Annotations;
using NLog;
using NLog.Targets;

namespace CymeNia.Common.Logger
{
    [UsedImplicitly]
    public class NLogLogger : ILogger
    {
        private const string LoggerName = "MainLogger";

        private readonly NLog.Logger _logger;

        public NLogLogger()
            : this(LoggerName)
        {
        }

        public NLogLogger(string loggerName)
        {
            _logger = LogManager.GetLogger(loggerName);
        }

        public Stream GetLogContent()
        {
            var logFileName = GetLogFileName();
            // The caller owns the returned stream, which is empty when the file does not exist.
            var logFileContentStream = new MemoryStream();

            if (File.Exists(logFileName))
            {
                // Logging is switched off while the file is read and restored when the scope ends.
                using (LogManager.DisableLogging())
                {
                    using (var logFileStream = File.OpenRead(logFileName))
                    {
                        logFileStream.CopyTo(logFileContentStream);
                    }
                }

                // Rewound so the caller reads from the start instead of from the end position left
                // by CopyTo.
                logFileContentStream.Position = 0;
            }

            return logFileContentStream;
        }

        public string GetLogFileName()
        {
            // First throws InvalidOperationException when the configuration has no file target.
            var fileTarget = LogManager.Configuration.AllTargets.OfType<FileTarget>().First();
            // Rendering with the current time resolves date-dependent parts of the file name
            // layout to today's file.
            var logEventInfo = new LogEventInfo { TimeStamp = System.DateTime.Now };

            return fileTarget.FileName.Render(logEventInfo);
        }

        public void LogTrace(string message, params object[] parameters)
        {
            _logger.Trace(message, parameters);
        }

        public void LogTrace(string message, System.Exception ex)
        {
            _logger.Trace(ex, message);
        }

        public void Log(string message, params object[] parameters)
        {
            _logger.Info(message, parameters);
        }

        public void LogWarning(string message, params object[] parameters)
        {
            _logger.Warn(message, parameters);
        }

        public void LogWarning(string message, System.Exception ex)
        {
            _logger.Warn(ex, message);
        }

        public void LogError(string message, params object[] parameters)
        {
            _logger.Error(message, parameters);
        }

        public void LogError(string message, System.Exception ex)
        {
            _logger.Error(ex, message);
        }

        public void LogFatalError(string message, System.Exception ex)
        {
            _logger.Fatal(ex, message);
        }
    }
}
