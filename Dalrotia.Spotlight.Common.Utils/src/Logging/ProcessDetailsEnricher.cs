using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Adds the ProcessId property of the output templates; the id is read once per process.
    /// </summary>
    internal class ProcessDetailsEnricher : ILogEventEnricher
    {
        public const string KeyName = "ProcessId";

        private LogEventProperty _property;

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (_property == null)
            {
                _property = propertyFactory.CreateProperty(KeyName, Process.GetCurrentProcess().Id);
            }

            logEvent.AddPropertyIfAbsent(_property);
        }
    }
}
