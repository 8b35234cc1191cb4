namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup
{
    /// <summary>
    /// Outcome of resolving one found item; a new item is Untouched.
    /// </summary>
    public enum ResolveStatus
    {
        Untouched,
        Succeeded,
        FailedToResolve,
        SkippedResolveDisabled,
        SkippedPartialFixLimitReached,
        GeneralError
    }
}
