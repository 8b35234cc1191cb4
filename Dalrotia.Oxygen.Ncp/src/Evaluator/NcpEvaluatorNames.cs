/*
 * Names evaluator functions as string constants and lists three message mode strings.
 */
using Dalrotia.Common.Guards;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Evaluator
{
    public static class NcpEvaluatorNames
    {
        /// <summary>
        /// Passed as api to NcpEvaluator.ExecuteAsync, a value becomes both the global function
        /// name and the Evaluator method name, so it must match the evaluator script exactly,
        /// including case.
        /// </summary>
        public const string ExecuteMCRecord = "executeMCRecord";
        public const string ExecuteMCRecordOnDemand = "executeMCRecordOnDemand";
        public const string SyncMTSRecord = "syncMTSRecord";
        public const string SyncMTSRecordState = "syncMTSRecordState";
        public const string NotifyMCRecordPurged = "notifyMCRecordPurged";
        public const string NotificationClickedEvent = "notificationClickedEvent";
        public const string ButtonClickedEvent = "buttonClickedEvent";
        public const string NotificationDismissedEvent = "notificationDismissedEvent";
        public const string MessageTimedOutEvent = "messageTimedOutEvent";
        public const string AlertDismissedEvent = "alertDismissedEvent";
        public const string SaveInboxMessageLocalStateAndDetermineIfBroadcastRequired = "saveInboxMessageLocalStateAndDetermineIfBroadcastRequired";
        public static readonly string[] MessageModesForNcpScript = {
            "NCP_SCRIPT" ,
            "SCRIPT",
            "DALROTIA_EXPERIMENT"};
    }
}
