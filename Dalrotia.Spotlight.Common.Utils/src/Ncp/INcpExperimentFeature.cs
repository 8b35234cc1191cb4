/*
 * A single method reporting whether this experiment feature is enabled.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp
{
    public interface INcpExperimentFeature
    {
        bool IsEnabled();
    }
}
