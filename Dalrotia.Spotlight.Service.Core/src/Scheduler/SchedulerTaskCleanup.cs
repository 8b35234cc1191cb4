/*
 * Removes scheduler tasks that should no longer exist. Tasks with ids in the obsolete list go
 * first. Then come internal AV scan-profile tasks whose profile name is scan_after_installation.
 * Both steps go through the lazily resolved scheduler's RemoveTask.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(ISchedulerTaskCleanup))]
    internal sealed class SchedulerTaskCleanup : ISchedulerTaskCleanup
    {
        private readonly Lazy<IScheduler> _scheduler;
        private readonly IJsonConverter _jsonConverter;
		
        private IScheduler Scheduler => _scheduler.Value;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerTaskCleanup>();

        public SchedulerTaskCleanup(Lazy<IScheduler> scheduler, IJsonConverter jsonConverter)
        {
            _scheduler = scheduler;
            _jsonConverter = jsonConverter;
        }
        
        public void RemoveObsoleteTasks()
        {
            RemoveObsoleteDefaultTasks();
            RemoveObsoleteAvTasks();
        }

        /// <summary>
        /// Only internal tasks with non-blank executor arguments are inspected, and each task is
        /// handled inside its own try. Malformed JSON or a failed deserialization is logged as a
        /// warning and the loop moves on to the next task.
        /// </summary>
        private void RemoveObsoleteAvTasks()
        {
            var avTasks = Scheduler.Tasks.Where(x => x.Origin == TaskOrigin.Internal && !string.IsNullOrWhiteSpace(x.ExecutorArguments));
            foreach (var avTask in avTasks)
            {
                try
                {
                    var arguments =JObject.Parse(avTask.ExecutorArguments);
                    // The property name is matched case-sensitively, and a missing Id property
                    // gives null, so the task is skipped.
                    var idToken = arguments.Properties().FirstOrDefault(p => p.Name.Equals("Id"))?.Value;
                    if (idToken?.ToString() != AvScheduledScanArgumentBase.ProfileIdentifier) continue;

                    var scanProfileArguments = _jsonConverter.Deserialize<AvScheduledScanProfileArgument>(avTask.ExecutorArguments);
                    // The profile name is compared case-insensitively, and a null deserialization
                    // result leaves the task in place.
                    if (string.Equals(scanProfileArguments?.Name, "scan_after_installation", StringComparison.OrdinalIgnoreCase))
                    {
                        _logger.Debug("Removing obsolete AvTask 'scan_after_installation'");
                        Scheduler.RemoveTask(avTask.TaskId);
                    }
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "Error while trying to check Av Scheduled tasks in cleanup: task with executor arguments: {ExecutorArgs}",
                        avTask.ExecutorArguments);
                }
            }
        }
		
        private void RemoveObsoleteDefaultTasks()
        {
            // Each obsolete id is passed to RemoveTask whether or not a task with that id is
            // stored.
            Definitions.ObsoleteTaskIds.ForEach(taskId =>
                        {
                            Scheduler.RemoveTask(taskId); 
                        });
        }
    }
}
