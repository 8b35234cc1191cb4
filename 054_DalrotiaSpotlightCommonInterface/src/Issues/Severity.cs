namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Implicit numbering; insert new members only at the end.
    /// </summary>
    public enum Severity
    {
        Ok,
        Warning,
        Critical,
        InProgress
    }
}
