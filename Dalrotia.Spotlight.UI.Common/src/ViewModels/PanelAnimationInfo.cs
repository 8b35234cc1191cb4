using Dalrotia.Spotlight.Core.Ui.Animations;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// How the content panel animates to the next page; the view binds these to its animated
    /// content control.
    /// </summary>
    public class PanelAnimationInfo
    {
        public AnimationType AnimationType { get; set; }

        /// <summary>
        /// In seconds.
        /// </summary>
        public double Duration { get; set; }

        public double EasingAmplitude { get; set; }

        public Direction TransitionDirection { get; set; }
    }
}
