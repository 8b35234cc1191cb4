namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    /// <summary>
    /// Low is an alias of Normal (0); High follows it as 1.
    /// </summary>
    public enum Priority : int
    {
        Normal,
        Low = Normal,
        High
    }
}
