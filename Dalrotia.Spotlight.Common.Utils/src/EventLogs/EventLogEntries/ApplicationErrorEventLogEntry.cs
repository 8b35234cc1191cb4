/*
 * Wraps an event record with Id 1000. It reads the application name, version and path, and the
 * module and exception code, from fixed positions in the record's property list, and puts the last
 * two together into an error message.
 */
using System.Diagnostics.Eventing.Reader;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{ 
    public class ApplicationErrorEventLogEntry : EventLogEntry, IApplicationErrorEventLogEntry
    {
        private const int ApplicationNameIndex = 0;
        private const int ApplicationVersionIndex = 1;
        private const int ModuleNameIndex = 3;
        private const int ExceptionCodeIndex = 6;
        private const int ApplicationPathIndex = 10;

        public ApplicationErrorEventLogEntry(EventRecord eventRecord) 
            : base(eventRecord)
        {
            // Any other Id makes the constructor throw, so a built instance always has this
            // property layout.
            if (eventRecord.Id != 1000)
            {
                throw new EventLogInvalidDataException();
            }
        }

        public string? ApplicationName => GetProperty(ApplicationNameIndex);

        public string? ApplicationVersion => GetProperty(ApplicationVersionIndex);

        public string? ApplicationPath => GetProperty(ApplicationPathIndex);

        private string? ModuleName => GetProperty(ModuleNameIndex);

        private string? ExceptionCode => GetProperty(ExceptionCodeIndex);

        /// <summary>
        /// A value that is not a string, or cannot be read, shows up as empty quotes in the
        /// message.
        /// </summary>
        public string? GetErrorMessage() => $"ExceptionCode: \"{ExceptionCode}\", ModuleName: \"{ModuleName}\"" ;
    }
}
