/*
 * Declares a boolean check for whether the Universal C Runtime is installed.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices
{
    public interface IUniversalCRuntimeDetector
    {
        bool IsRuntimeInstalled();
    }
}
