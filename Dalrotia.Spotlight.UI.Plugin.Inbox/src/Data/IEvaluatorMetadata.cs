namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Data
{
    /// <summary>
    /// Which bridge and which evaluator script a message's evaluator runs.
    /// </summary>
    internal interface IEvaluatorMetadata
    {
        int PlatformBridgeVersion { get; }

        string EvaluatorName { get; }

        int EvaluatorVersion { get; }
    }
}
