/*
 * Defines animation directions and internal animation kinds; every Direction name after NONE is an
 * alias that carries the same value as Left or Right.
 */
namespace Dalrotia.Spotlight.Core.Ui.Animations
{
    /// <summary>
    /// Center is not handled by the translate animation.
    /// </summary>
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right,
        Center,
        NONE,
        /// <summary>
        /// Aliases equal their targets, so FromRight == Left and Back == Right, and code comparing
        /// values cannot tell them apart.
        /// </summary>
        LEFT = Left,
        RIGHT = Right,
        Forward = Left,
        Backward = Right,
        Back = Right,
        Out = Left,
        In = Right,
        FromRight = Left,
        FromLeft = Right,
        RightToLeft = Left
    }

    internal enum AnimationType
    {
        None,
        Translate,
        Fade,
        Forward,
        Backward
    }
}
