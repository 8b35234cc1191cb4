using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    /// <summary>
    /// Names the kind of scheduled task and its optional payload.
    /// </summary>
    [Serializable]
    public class ScheduleTaskData
    {
        /// <summary>
        /// Members have no explicit values, so reordering them changes the numbers stored for them.
        /// </summary>
        public enum ScheduleType
        {
            // Schedules to display next alert 
            AlertDisplay,

            // Schedules message synchronization from MTS
            MessageSync,

            // Schedules cleanup for processed and older messages
            Purge,

            // Schedules send telemetry to ncp server.
            NcpTelemetry,

            // Schedules the stats run
            StatsRun,

            // The service host's names for the same tasks (its task map and the message sync retry)
            DalrotiaSupportScan = AlertDisplay,
            ExpertRulesScan = MessageSync,
            ConfigurationUpdate = Purge,
            ExclusionSync = NcpTelemetry,
            DalrotiaCampaignScan = StatsRun,
            OneShot = MessageSync,

            // The NCP debug page's name for the purge it runs once
            Once = Purge
        }
        public ScheduleType Type { get; set; }

        public string Payload { get; set; }
    }

    /// <summary>
    /// Schedules a task for DueTime, or disables it when IsEnabled is false.
    /// </summary>
    [Serializable]
    public class ScheduleTaskMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{2413B4BB-6F83-418E-8502-B2E79EAEE32B}");
        public static Type ReturnType => typeof(Nil);

        public ScheduleTaskMessage()
        {
            Id = MessageId;
        }

        public bool IsEnabled { get; set; }
        public DateTimeOffset DueTime { get; set; }
        public ScheduleTaskData ScheduleTaskData { get; set; }
    }
}
