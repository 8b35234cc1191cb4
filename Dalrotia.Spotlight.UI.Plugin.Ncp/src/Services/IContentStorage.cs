/*
 * Looks up web content by id and integer version.
 */
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    public interface IContentStorage
    {
        IWebContent GetContent(string id, int version);
    }
}
