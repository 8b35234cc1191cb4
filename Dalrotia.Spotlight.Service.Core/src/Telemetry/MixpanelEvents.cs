namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    /// <summary>
    /// Analytics event names shared by more than one tracking call, named like their neighbours
    /// (the background update is "Spotlight SWU Background Update").
    /// </summary>
    internal static class MixpanelEvents
    {
        public const string SoftwareUpdaterUpdate = "Spotlight SWU Update";
    }

    /// <summary>
    /// Feature names the AARRR funnel reports events under (the background update is
    /// "SWUBackgroundUpdate").
    /// </summary>
    internal static class FeatureNames
    {
        public const string SoftwareUpdaterUpdate = "SWUUpdate";
    }
}
