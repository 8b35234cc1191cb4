namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// Whether the smart scan product event is sent, and under which event name.
    /// </summary>
    public interface ISmartScanFeature : INcpEbmFeature
    {
    }
}
