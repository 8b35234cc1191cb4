using System.Threading;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Adds the ThreadId property of the output templates: the managed id of the writing thread.
    /// </summary>
    internal class ThreadIdEnricher : ILogEventEnricher
    {
        public const string KeyName = "ThreadId";

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(KeyName, Thread.CurrentThread.ManagedThreadId));
        }
    }
}
