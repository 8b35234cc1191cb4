/*
 * Handles Service Control Manager entries from the Windows System event log for an event id given
 * as the first argument. RunInternal parses the id and queries entries with that id from the last
 * 30 minutes, newest first. It passes each entry to the first registered handler whose CanHandle
 * accepts it. The result comes back as the process exit code through the private ExitCode enum: 0
 * success, 1 bad id, 2 nothing found, 3 a handler failed, 4 unexpected exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.EventLogs;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Worker.Tasks.ServiceControlManagerEventHandling;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.HandleServiceControlManagerEvent)]
    public class HandleServiceControlManagerEventTask : IWorkerProcessTask
    {
        private readonly IList<IServiceControlManagerEventHandler> _eventHandlers;
        private readonly IEventLogEnumerator _eventLogEnumerator;

        private readonly ILogger _logger = LoggerFactory.GetLogger<HandleServiceControlManagerEventTask>();

        public HandleServiceControlManagerEventTask(IList<IServiceControlManagerEventHandler> eventHandlers, IEventLogEnumerator eventLogEnumerator)
        {
            _eventHandlers = eventHandlers;
            _eventLogEnumerator = eventLogEnumerator;
        }


        public int Run(string[] args)
        {
            ExitCode exitCode = RunInternal(args);

            return (int)exitCode;
        }

        public void Cancel()
        { }

        private ExitCode RunInternal(string[] args)
        {
            // ElementAtOrDefault gives null when no argument is passed, and int.TryParse fails on
            // null, so an empty command line yields InvalidId (1).
            string idParameter = args.ElementAtOrDefault(0);
            if (!int.TryParse(idParameter, out int eventId))
            {
                _logger.Warning("Invalid event id");
                return ExitCode.InvalidId;
            }

            try
            {
                // This sets the query window: entries older than 30 minutes are ignored even when
                // their id matches.
                TimeSpan interval = TimeSpan.FromMinutes(30);                
                IList<IEventLogEntry> events = GetRecentEvents(eventId, interval);
                if (!events.Any())
                {
                    _logger.Warning("No event with id {EventId} found that happened within last {Interval}", eventId, interval);
                    return ExitCode.EventNotFound;
                }

                // A failing handler sets EventHandlerFailed, but the loop keeps going, so later
                // entries are still handled. An entry with no handler leaves the result unchanged.
                ExitCode result = ExitCode.Success;
                foreach (IEventLogEntry @event in events)
                {
                    // When several handlers can handle an entry, their order in the injected list
                    // decides which one handles it.
                    var handler = _eventHandlers.FirstOrDefault(h => h.CanHandle(@event));
                    if (handler == null)
                    {
                        _logger.Information("No event handler exists for id {EventId}", eventId);
                    }
                    else if (!handler.Handle(@event))
                    {
                        _logger.Warning("Failed to handle event {EventId}", eventId);
                        result = ExitCode.EventHandlerFailed;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An unexpected error occurred while treating event {EventId}", eventId);
                return ExitCode.UnknownError;
            }
        }

        private IList<IEventLogEntry> GetRecentEvents(int eventId, TimeSpan interval)
        {
            // Useful resources for the xml-ish query language: https://docs.microsoft.com/en-us/windows/win32/wes/consuming-events
            string recentEventQuery = $"*[System[Provider[@Name='Service Control Manager'] and (EventID={eventId}) and TimeCreated[timediff(@SystemTime) <= {(ulong)interval.TotalMilliseconds}]]]";
            // ReverseDirection makes the reader return the newest entries first. The query string
            // filters on provider name, event id and timediff in milliseconds, so 30 minutes
            // becomes 1800000.
            var query = new EventLogQuery("System", PathType.LogName, recentEventQuery) {ReverseDirection = true};

            return _eventLogEnumerator.GetEvents(query);
        }

        /// <summary>
        /// Members are numbered from 0 and Run casts them to int, so reordering or inserting
        /// members changes the exit codes that callers see.
        /// </summary>
        private enum ExitCode
        {
            Success,
            InvalidId,
            EventNotFound,
            EventHandlerFailed,
            UnknownError
        }
    }
}
