namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// Whether the user activity product event is sent, and under which event name.
    /// </summary>
    public interface IUserActivityProductEventFeature : INcpEbmFeature
    {
    }
}
