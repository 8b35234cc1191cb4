/*
 * Sets four severity levels, Ok 0, Warning 1, Critical 2 and InProgress 3. Every other name is an
 * alias of one of those values.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Implicit numbering; insert new members only at the end.
    /// </summary>
    public enum Severity
    {
        Ok,
        None = Ok,
        Good = Ok,
        OK = Ok,
        Empty = Ok,
        Neutral = Ok,
        Unknown = Ok,
        UNKNOWN = Ok,
        Info = Ok,
        Informational = Ok,
        AMSecure = Ok,
        /// <summary>
        /// An alias does not advance the count. Warning is 1 because AMSecure equals Ok, which is
        /// 0. In the same way, Critical is 2 and InProgress is 3.
        /// </summary>
        Warning,
        Low = Warning,
        Medium = Warning,
        Issue = Warning,
        Detected = Warning,
        Critical,
        High = Critical,
        Error = Critical,
        Bad = Critical,
        MajorIssue = Critical,
        InProgress,
        Pending = InProgress
    }
}
