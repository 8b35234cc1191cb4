/*
 * Exposes whether the embedded browser runs in debug mode and which debugging port it uses.
 */
namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public interface IEmbeddedBrowserSettings
    {
        bool IsDebugMode { get; }

        int DebuggingPort { get; }
    }
}
