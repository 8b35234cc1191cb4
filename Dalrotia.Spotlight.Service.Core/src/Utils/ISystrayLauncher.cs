/*
 * Starts the systray through one call that takes no parameters and returns nothing.
 */
namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public interface ISystrayLauncher
    {
        void StartSystray();
    }
}
