using System;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Xml;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;

namespace CymeNia.Common.EventLogManagement
{
    [UsedImplicitly]
    public class EventLogManager : IEventLogManager
    {
        /// <summary>
        /// Exports the log's events since the start time to an .evtx file and returns its content.
        /// </summary>
        public OperationResult<Stream> ExportEventLog(string logName, DateTime startDateTime)
        {
            var exportFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".evtx");
            var query = $"*[System[TimeCreated[@SystemTime>='{XmlConvert.ToString(startDateTime, XmlDateTimeSerializationMode.Utc)}']]]";
            try
            {
                using (var eventLogSession = new EventLogSession())
                {
                    eventLogSession.ExportLogAndMessages(logName, PathType.LogName, query, exportFilePath);
                }

                var content = new MemoryStream(File.ReadAllBytes(exportFilePath));
                File.Delete(exportFilePath);
                return OperationResult.CreateSuccessful<Stream>(content);
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogWarning($"Could not export the event log {logName}.", ex);
                return OperationResult<Stream>.CreateUnsuccessful();
            }
        }
    }
}
