/*
 * Declares a single boolean check named IsEnabled, taking no arguments.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices
{
    public interface INcpStatus
    {
        bool IsEnabled();
    }
}
