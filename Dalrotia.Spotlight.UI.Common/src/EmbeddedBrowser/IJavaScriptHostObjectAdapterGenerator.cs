/*
 * Produces a script string for an HTML bridge that is exposed to JavaScript under the given host
 * name.
 */
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public interface IJavaScriptHostObjectAdapterGenerator
    {
        string Generate(IHtmlBridge bridge, string hostName);
    }
}
