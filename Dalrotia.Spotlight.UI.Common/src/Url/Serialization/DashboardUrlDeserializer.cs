/*
 * Reads the Url attribute of a DashboardUrl resource, for the shared parsing in UrlDeserializer.
 */
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.UI.Common.Url.Serialization
{
    internal sealed class DashboardUrlDeserializer : UrlDeserializer<DashboardUrl>
    {
        protected override string GetUrlFromAttribute(DashboardUrl attribute)
        {
            return attribute.Url;
        }
    }
}
