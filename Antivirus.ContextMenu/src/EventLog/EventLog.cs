/*
 * Writes error entries to the Windows event log under a fixed source, putting the caller's text,
 * the exception message and its stack trace on separate lines.
 */
using System;
using System.Diagnostics;

namespace Antivirus.ContextMenu.EventLog
{
    internal class EventLog : IEventLog
    {
        public static IEventLog Instance => new EventLog();

        public void LogError(Exception ex, string error)
        {
            System.Diagnostics.EventLog.WriteEntry("Dalrotia.Spotlight.Antivirus.ContextMenu",
                $"{error}{Environment.NewLine}{ex.Message}{Environment.NewLine}{ex.StackTrace}",
                EventLogEntryType.Error);
        }
    }
}
