/*
 * Exposes one method that reports whether the feature is turned on.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp
{
    public interface INcpFeature
    {
        bool IsEnabled();
    }
}
