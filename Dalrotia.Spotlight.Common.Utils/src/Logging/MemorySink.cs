using System.Collections.Generic;
using System.Linq;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Keeps the latest log events of the process in memory, so an error report can carry what was
    /// logged just before it.
    /// </summary>
    internal class MemorySink : ILogEventSink
    {
        public const int Capacity = 100;

        private readonly Queue<LogEvent> _events = new Queue<LogEvent>();

        public void Emit(LogEvent logEvent)
        {
            lock (_events)
            {
                _events.Enqueue(logEvent);
                while (_events.Count > Capacity)
                {
                    _events.Dequeue();
                }
            }
        }

        /// <summary>
        /// Oldest first.
        /// </summary>
        public IReadOnlyList<LogEvent> GetEvents()
        {
            lock (_events)
            {
                return _events.ToList();
            }
        }
    }
}
