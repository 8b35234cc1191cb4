/*
 * Scales a TextBlock's FontSize by a ratio supplied by the base class on parent window resize,
 * clamped to the From and To bounds. Initialize fills any bound not set in XAML, and OnSizeChanged
 * does nothing until both bounds exist.
 */
using System;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.Core.Ui.Tiles.Behaviors
{
    internal sealed class ChangeFontSizeOnParentWindowResizeBehavior : ReactOnParentWindowResizeBehaviorBase<TextBlock>
    {
        public double? From { get; set; }
        public double? To { get; set; }

        protected override void Initialize(TextBlock element)
        {
            // In case of a XAML defined exact value set the scaling based on which the FontSize will be calculated
            if (From != null)
            {
                element.FontSize = From.Value;
            }

            var fontSize = element.FontSize;
            // A missing From takes the current font size, and a missing To defaults to that size
            // times MaxRatio.
            From = From ?? fontSize;
            To = To ?? fontSize * MaxRatio;
        }

        protected override void OnSizeChanged(double ratio)
        {
            if (From == null || To == null)
            {
                return;
            }

            // Example: From 12, To 18; ratio 1.25 gives 15, ratio 0.8 stays at 12, ratio 2 is
            // capped at 18.
            var fontSize = Math.Max(From.Value * ratio, From.Value);

            AssociatedObject.FontSize = Math.Min(fontSize, To.Value);
        }
    }
}
