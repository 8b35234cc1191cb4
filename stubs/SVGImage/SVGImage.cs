// Replaces the SVGImage library's SVGImage control (SVGImage.SVG): a plain stand-in for the SVG renderer that keeps the source and colour settings and draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SVGImage.SVG
{
    public class SVGImage : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(string), typeof(SVGImage),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty OverrideColorProperty = DependencyProperty.Register(
            nameof(OverrideColor), typeof(Color?), typeof(SVGImage),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty OverrideStrokeWidthProperty = DependencyProperty.Register(
            nameof(OverrideStrokeWidth), typeof(double?), typeof(SVGImage),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Path or pack URI of the SVG file.
        /// </summary>
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Colour that replaces every fill and stroke colour of the drawing.
        /// </summary>
        public Color? OverrideColor
        {
            get => (Color?)GetValue(OverrideColorProperty);
            set => SetValue(OverrideColorProperty, value);
        }

        public double? OverrideStrokeWidth
        {
            get => (double?)GetValue(OverrideStrokeWidthProperty);
            set => SetValue(OverrideStrokeWidthProperty, value);
        }

        public void ReRenderSvg() => InvalidateVisual();
    }
}
