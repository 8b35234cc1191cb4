namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Zero is Succeeded, so a default value reads as success.
    /// </summary>
    public enum OperationResult: int
    {
        Succeeded = 0,
        Failed = 1,
        Canceled = 2,
        AlreadyRunning = 3,

        // Other names the scanners use for the results above.
        Success = Succeeded,
        Failure = Failed,
        Error = Failed
    }
}
