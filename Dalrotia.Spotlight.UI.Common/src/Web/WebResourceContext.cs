/*
 * Classifies a web resource as media or anything else.
 */
namespace Dalrotia.Spotlight.UI.Common.Web
{
    public enum WebResourceContext
    {
        Media,
        Other
    }
}
