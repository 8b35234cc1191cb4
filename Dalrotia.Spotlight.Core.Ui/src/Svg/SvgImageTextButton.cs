/*
 * SVG image button that adds a text label, a margin for that label, and an ImageLast flag. The
 * class only declares and stores these values, and none of them has a change callback.
 */
namespace Dalrotia.Spotlight.Core.Ui.Svg
{
    using System.Windows;

    public class SvgImageTextButton : SvgImageButton
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
                nameof(Label),
                typeof(string),
                typeof(SvgImageTextButton),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to a zero Thickness.
        /// </summary>
        public static readonly DependencyProperty LabelMarginProperty =
            DependencyProperty.Register(
                nameof(LabelMargin),
                typeof(Thickness),
                typeof(SvgImageTextButton),
                new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty ImageLastProperty =
            DependencyProperty.Register(
                nameof(ImageLast),
                typeof(bool),
                typeof(SvgImageTextButton),
                new PropertyMetadata(false));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Thickness LabelMargin
        {
            get => (Thickness)GetValue(LabelMarginProperty);
            set => SetValue(LabelMarginProperty, value);
        }

        public bool ImageLast
        {
            get => (bool)GetValue(ImageLastProperty);
            set => SetValue(ImageLastProperty, value);
        }
    }
}
