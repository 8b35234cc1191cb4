/*
 * SVG control built on the SVGImage library's control. It adds a Brush that recolors the drawing,
 * a UniformSize that sets width and height together, and a Visibility that hides the base one.
 * Each reaches the base control through a static change callback. Becoming visible triggers a
 * re-render, and automation reports the control as an image.
 */
namespace Dalrotia.Spotlight.Core.Ui.Svg
{
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Media;
    using SVGImage.SVG;

    public class SvgImage : SVGImage
    {
        /// <summary>
        /// Only a SolidColorBrush has an effect; BrushChanged ignores other brush types.
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register(
                nameof(Brush),
                typeof(Brush),
                typeof(SvgImage),
                new PropertyMetadata(
                    null,
                    BrushChanged));

        /// <summary>
        /// The default 0 raises no callback, so Width and Height stay as set elsewhere until a
        /// value is assigned.
        /// </summary>
        public static readonly DependencyProperty UniformSizeProperty =
            DependencyProperty.Register(
                nameof(UniformSize),
                typeof(double),
                typeof(SvgImage),
                new PropertyMetadata(
                    default(double),
                    UniformSizeChanged));

        /// <summary>
        /// Shadows FrameworkElement.Visibility so that setting it also runs VisibilityChanged.
        /// Setting it through a reference typed as UIElement changes the base property directly and
        /// skips the re-render.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register(
                nameof(Visibility),
                typeof(Visibility),
                typeof(SvgImage),
                new PropertyMetadata(
                    Visibility.Visible,
                    VisibilityChanged));

        public SvgImage()
        {
            Background = new SolidColorBrush(Colors.Transparent);
            Focusable = false;
        }

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public double UniformSize
        {
            get => (double)GetValue(UniformSizeProperty);
            set => SetValue(UniformSizeProperty, value);
        }

        public new Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        private static void BrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is SvgImage o && args.NewValue is SolidColorBrush brush)
            {
                // GetValueOrDefault gives 0 when no stroke width is set; the value is written back
                // after the color change.
                var strokeWidth = o.OverrideStrokeWidth.GetValueOrDefault();

                if (brush.Color.A == 0)
                {
                    // A fully transparent color clears Brush instead of recoloring. That
                    // assignment re-enters this callback with null, which is not a
                    // SolidColorBrush, so nothing more happens; the previous OverrideColor stays.
                    o.Brush = null;
                }
                else
                {
                    o.OverrideColor = brush.Color;
                }

                o.OverrideStrokeWidth = strokeWidth;
            }
        }

        private static void UniformSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Example: a UniformSize of 24 sets both Width and Height to 24.
            if (obj is SvgImage o && args.NewValue is double size)
            {
                o.Height = size;
                o.Width = size;
            }
        }

        private static void VisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is SvgImage image && args.NewValue is Visibility visibility)
            {
                image.SetVisibility(visibility);
            }
        }

        // We don't want to render the svg image when it's invisible until it's needed
        private void SetVisibility(Visibility visibility)
        {
            // The base property is always updated. Only Visible calls ReRenderSvg, so Hidden or
            // Collapsed leaves the last rendering untouched.
            base.Visibility = visibility;

            if (visibility == Visibility.Visible)
            {
                ReRenderSvg();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SvgImageAutomationPeer(this);
        }

        private sealed class SvgImageAutomationPeer : FrameworkElementAutomationPeer
        {
            public SvgImageAutomationPeer(SvgImage owner)
                : base(owner)
            {
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Image;
            }
        }
    }
}
