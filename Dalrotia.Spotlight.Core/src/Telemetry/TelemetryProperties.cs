namespace Dalrotia.Spotlight.Core.Telemetry
{
    /// <summary>
    /// The properties shared by the UI's events, named as the service's event tracker names them
    /// for the same events.
    /// </summary>
    public static class TelemetryProperties
    {
        public static TelemetryEventProperty ButtonClick(string buttonName) => new TelemetryEventProperty("button_click", buttonName);

        public static TelemetryEventProperty Command(string command) => new TelemetryEventProperty("command", command);

        public static TelemetryEventProperty Popup(string popup) => new TelemetryEventProperty("popup", popup);

        /// <summary>
        /// For the "Spotlight {category} Click" events: the key is the lower-cased category with
        /// "_click", e.g. "security_click", and the value names the clicked item.
        /// </summary>
        public static TelemetryEventProperty CategoryButtonClick(string categoryName, string buttonName) =>
            new TelemetryEventProperty($"{categoryName.ToLower()}_click", buttonName);
    }
}
