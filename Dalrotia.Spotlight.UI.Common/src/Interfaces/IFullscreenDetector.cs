/*
 * Reports whether something is currently shown full screen.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IFullscreenDetector
    {
        bool IsFullScreen();
    }
}
