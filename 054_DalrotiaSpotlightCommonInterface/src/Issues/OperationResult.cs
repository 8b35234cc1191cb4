namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Zero is Succeeded, so a default value reads as success.
    /// </summary>
    public enum OperationResult: int
    {
        Succeeded = 0,
        Failed = 1,
        Canceled = 2
    }
}
