/*
 * Answers scheduling questions from the message record store: whether any message is marked as
 * executing, how to clear that mark, and which enabled message is due next. Each answer runs a
 * fresh FindMCRecordList query, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Oxygen.Common;
using Serilog;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public class SchedulerRecord : ISchedulerRecord
    {
        private readonly IMCRecord _mcRecord;
        private readonly IOxygenConfiguration _config;
        private ILogger Logger => _config.Logger;

        public SchedulerRecord(IMCRecord mcRecord, IOxygenConfiguration config)
        {
            _mcRecord = mcRecord;
            _config = config;
        }

        /// <summary>
        /// Runs a store query on every read; it is true as soon as one record has
        /// MessageExecutionStatus set.
        /// </summary>
        public bool IsExecutionRunning => GetExecutingRecords().Count > 0;

        public void ClearExecutionRunning()
        {
            var executingRecords = GetExecutingRecords();
            if (executingRecords.Count == 0) return;

            Logger.Information("Execution state is true, clearing it - {Count} records executing", executingRecords.Count);

            foreach (var executingRecord in executingRecords)
            {
                Logger.Debug("Setting message execution state to false for {Id}", executingRecord.MessageId);
                executingRecord.MessageExecutionStatus = false;
                // Records are saved one at a time; if a save throws, the records already saved
                // stay cleared and the rest keep their flag.
                _mcRecord.SaveMCRecord(executingRecord);
            }
        }

        public SchedulerData SchedulerData
        {
            get
            {
                var query =
                    new Dictionary<string, object> { { nameof(MCRecordData.MessageEnabledState), true } };
                var messages = _mcRecord.FindMCRecordList(query);

                if (messages.Count == 0)
                {
                    Logger.Information("There is no message to schedule");
                    return null;
                }

                // Keeps records with a positive start time whose mode is not INBOX in any casing
                // (a null mode passes), then picks the lowest priority value and, on ties, the
                // earliest start. Example: A(priority 2, start 100), B(1, 500) and C(1, 300) give
                // C.
                var message = messages
                    .Where(x => x.MessageScheduleStartDate > 0)
                    .Where(x => !StringComparer.OrdinalIgnoreCase.Equals("INBOX", x.MessageMode))
                    .OrderBy(x => x.MessageCategoryPriority)
                    .ThenBy(x => x.MessageScheduleStartDate)
                    .FirstOrDefault();
                // Null here means every enabled record was filtered out.
                if (message == null)
                {
                    Logger.Information("There is no message to schedule");
                    return null;
                }

                // MessageScheduleStartDate is read as Unix seconds, so 300 becomes five minutes
                // past the epoch at offset zero.
                var schedulerData = new SchedulerData
                {
                    MessageId = message.MessageId,
                    MessageDueTime = DateTimeOffset.FromUnixTimeSeconds(message.MessageScheduleStartDate)
                };
                Logger.Information("SchedulerData: {SchedulerData}", schedulerData);
                return schedulerData;
            }
        }

        private List<MCRecordData> GetExecutingRecords()
        {
            var query =
                new Dictionary<string, object> { { nameof(MCRecordData.MessageExecutionStatus), true } };
            return _mcRecord.FindMCRecordList(query);
        }
    }
}
