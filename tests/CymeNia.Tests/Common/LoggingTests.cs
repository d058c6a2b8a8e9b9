/*
 * Builds an NLog configuration in code that sends logger Main to a file target and logger Second
 * to an in-memory target. The test then checks that NLogLogger writes through it and that
 * CompositeLogger passes each call to every inner logger. The log file name and content are read
 * from the composite, which the test expects to answer from its first constructor argument.
 * LogManager.Configuration is global, so each test sets it and clears it to null at the end.
 */
using System.IO;
using CymeNia.Common.Logger;
using CymeNia.Tests.Support;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace CymeNia.Tests.Common
{
    public class LoggingTests
    {
        [Fact]
        public void NLogLoggerWritesItsFileAndCompositeLoggerFansOut()
        {
            var logFilePath = Path.Combine(TestEnvironment.CreateTemporaryFolder(), "main.log");
            var configuration = new LoggingConfiguration();
            // The onexception part adds the exception text only when one is logged, which gives
            // lines such as Error|Download failed|System.IO.IOException: disk full.
            var fileTarget = new FileTarget("file") { FileName = logFilePath, Layout = "${level}|${message}${onexception:|${exception}}" };
            var secondTarget = new MemoryTarget("second") { Layout = "${level}|${message}" };
            configuration.AddRule(LogLevel.Trace, LogLevel.Fatal, fileTarget, "Main");
            configuration.AddRule(LogLevel.Trace, LogLevel.Fatal, secondTarget, "Second");
            LogManager.Configuration = configuration;
            var mainLogger = new NLogLogger("Main");
            // mainLogger is passed twice: once as the source of the file details and once inside
            // the list, which is how messages reach the file target. The Second logger in the list
            // feeds the memory target.
            var logger = new CompositeLogger(mainLogger, new CymeNia.Common.Logger.ILogger[] { mainLogger, new NLogLogger("Second") });

            // The {0} placeholder is filled with Connector, and the assertions below show that Log
            // writes at Info level.
            logger.Log("Installed {0}", "Connector");
            logger.LogError("Download failed", new IOException("disk full"));

            Assert.Equal(logFilePath, logger.GetLogFileName());
            using (var reader = new StreamReader(logger.GetLogContent()))
            {
                var content = reader.ReadToEnd();
                Assert.Contains("Info|Installed Connector", content);
                Assert.Contains("Error|Download failed|System.IO.IOException: disk full", content);
            }

            // The memory target's layout has no exception part, so the Error line ends at the
            // message.
            Assert.Equal(new[] { "Info|Installed Connector", "Error|Download failed" }, secondTarget.Logs);
            LogManager.Configuration = null;
        }

        [Fact]
        public void MissingLogFileGivesEmptyContent()
        {
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(new FileTarget("file") { FileName = Path.Combine(TestEnvironment.CreateTemporaryFolder(), "none.log") });
            LogManager.Configuration = configuration;

            // Nothing is logged and the file never exists, so GetLogContent is expected to return
            // an empty stream instead of throwing. The rule covers all levels and every logger
            // name, so the unnamed NLogLogger still resolves this file target.
            Assert.Equal(0, new NLogLogger().GetLogContent().Length);
            LogManager.Configuration = null;
        }
    }
}
