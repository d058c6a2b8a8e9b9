using System;
using System.IO;

namespace CymeNia.Common.EventLogManagement
{
    public interface IEventLogManager
    {
        OperationResult<Stream> ExportEventLog(string logName, DateTime startDateTime);
    }
}
