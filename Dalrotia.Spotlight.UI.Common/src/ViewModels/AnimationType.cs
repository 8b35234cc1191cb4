namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// Each display mode of the Content property will have an accompanying to determine
    /// how the transition is performed
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// No transition effect
        /// </summary>
        None,
        /// <summary>
        /// Transition effect void of scaling and opacity.
        /// </summary>
        Translate,
        /// <summary>
        /// Scales view to scale specified and back
        /// </summary>
        Scale,
        /// <summary>
        /// Implements a similar animation as on mobile smartphones
        /// Scrolls from the bottom up
        /// </summary>
        Scroll,
        /// <summary>
        /// Implements similar animation as 'Scroll', but scrolls in reverse direction
        /// </summary>
        ScrollBack,
        /// <summary>
        /// Uses simple opacity for the transition between views
        /// </summary>
        Fade,

        // Transitions of their own; the content control shows them without an effect.
        Default,
        BoundToLabel,
        Flip,
        SlideInFromTop,

        // Names the view models use for the transitions above.
        Direct = None,
        NoAnimation = None,
        FadeIn = Fade,
        Slide = Translate,
        Left = Translate,
        RightToLeft = Translate,
        ORDERED = Translate,
        Progression = Translate,
        Zoom = Scale,
        Pop = Scale,
        Transition = Translate,
        Wipe = Translate,
        NoSubscreenDirectional = Translate
    }
}
