namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Data
{
    /// <summary>
    /// The status an evaluator call returns, numbered as the evaluator's return codes.
    /// </summary>
    public enum EvaluatorStatus
    {
        Success = 0,
        UnspecifiedError = 2,
        RateLimitError = 3
    }
}
