/*
 * Reads the Url attribute of a SpotlightUrl resource, for the shared parsing in UrlDeserializer.
 */
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.UI.Common.Url.Serialization
{
    internal sealed class SpotlightUrlDeserializer : UrlDeserializer<SpotlightUrl>
    {
        protected override string GetUrlFromAttribute(SpotlightUrl attribute)
        {
            return attribute.Url;
        }
    }
}
