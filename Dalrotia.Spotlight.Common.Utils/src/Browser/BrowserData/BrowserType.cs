namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// The kind of an installed browser, told from the product name of its executable.
    /// </summary>
    public enum BrowserType
    {
        Unknown,
        Chrome,
        Firefox,
        Edge,
        Opera,
        InternetExplorer,
        SecureBrowser,
        OperaGxSecureBrowser,
        TopazBrowser,
        SophosSecureBrowser,
        SurfautomaticSecureBrowser,
        GoogleChrome = Chrome,
        DalrotiaSecureBrowser = SecureBrowser
    }
}
