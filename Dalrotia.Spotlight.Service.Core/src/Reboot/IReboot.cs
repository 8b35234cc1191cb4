/*
 * Declares a single Reboot call that takes no arguments and returns nothing.
 */
namespace Dalrotia.Spotlight.Service.Core.Reboot
{
    public interface IReboot
    {
        void Reboot();
    }
}
