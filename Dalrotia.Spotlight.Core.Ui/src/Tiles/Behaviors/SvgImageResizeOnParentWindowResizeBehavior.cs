/*
 * Applies the same window scaling to an SvgImage by driving its UniformSize between From, the size
 * at load, and To, which defaults to From times MaxRatio.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles.Behaviors
{
    using System;
    using Dalrotia.Spotlight.Core.Ui.Svg;

    internal class SvgImageResizeOnParentWindowResizeBehavior : ReactOnParentWindowResizeBehaviorBase<SvgImage>
    {
        public double? From { get; set; }

        public double? To { get; set; }

        protected override void Initialize(SvgImage element)
        {
            if (From.HasValue)
            {
                element.UniformSize = From.Value;
            }

            var value = element.UniformSize;
            From = From ?? value;
            To = To ?? value * MaxRatio;
        }

        protected override void OnSizeChanged(double ratio)
        {
            if (!From.HasValue || !To.HasValue)
            {
                return;
            }

            // Example: From 24, To 36 and ratio 1.25 give 30; a ratio of 2 would be capped at 36.
            var size = Math.Max(From.Value * ratio, From.Value);
            AssociatedObject.UniformSize = Math.Min(size, To.Value);
        }
    }
}
