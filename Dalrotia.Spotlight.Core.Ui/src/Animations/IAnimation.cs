/*
 * Timing, easing strength and slide direction for a navigation transition.
 */
namespace Dalrotia.Spotlight.Core.Ui.Animations
{
    public interface IAnimation
    {
        double Duration { get; }
        double EasingAmplitude { get; }
        Direction Direction { get; }
    }
}
