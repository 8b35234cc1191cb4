namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// What the version information of a browser executable tells: its kind, product name and
    /// version.
    /// </summary>
    public class BrowserData
    {
        public BrowserType Type { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string ExecutablePath { get; set; }
    }
}
