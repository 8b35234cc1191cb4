using Newtonsoft.Json;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Data
{
    /// <summary>
    /// What the evaluator's saveInboxMessageLocalStateAndDetermineIfBroadcastRequired returns:
    /// whether the local state was saved, and whether the service must be told of it.
    /// </summary>
    public sealed class SaveMessageResult
    {
        [JsonConstructor]
        public SaveMessageResult(EvaluatorStatus status, bool isBroadcastRequired)
        {
            Status = status;
            IsBroadcastRequired = isBroadcastRequired;
        }

        [JsonProperty("status")]
        public EvaluatorStatus Status { get; }

        [JsonProperty("isBroadcastRequired")]
        public bool IsBroadcastRequired { get; }
    }
}
