/*
 * Button meant to host an SVG image. It declares properties for size, hover brush, edge mode,
 * greying and double-click. Of these, only DoubleClickCommand is acted on here, from the preview
 * mouse-down handler; the rest are only stored. Its automation peer reports the button's
 * AutomationProperties.Name as its name.
 */
namespace Dalrotia.Spotlight.Core.Ui.Svg
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Svg image button control.
    /// </summary>
    public class SvgImageButton : Button
    {
        /// <summary>
        /// Has no change callback, so unlike SvgImage.UniformSize, setting it does not resize the
        /// button itself.
        /// </summary>
        public static readonly DependencyProperty UniformSizeProperty =
            DependencyProperty.Register(
                nameof(UniformSize),
                typeof(double),
                typeof(SvgImageButton),
                new PropertyMetadata(
                    default(double)));

        /// <summary>
        /// Hover brush property.
        /// </summary>
        public static readonly DependencyProperty HoverBrushProperty =
            DependencyProperty.Register(
                nameof(HoverBrush),
                typeof(Brush),
                typeof(SvgImageButton),
                new PropertyMetadata(null));

        /// <summary>
        /// Edge mode property.
        /// </summary>
        public static readonly DependencyProperty EdgeModeProperty =
            DependencyProperty.Register(
                nameof(EdgeMode),
                typeof(EdgeMode),
                typeof(SvgImageButton),
                new PropertyMetadata(default(EdgeMode)));

        /// <summary>
        /// Double click command property.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(
                nameof(DoubleClickCommand),
                typeof(ICommand),
                typeof(SvgImageButton),
                new PropertyMetadata(null));

        /// <summary>
        /// IsGreyedOutWhenDisabled property
        /// </summary>
        public static readonly DependencyProperty IsGreyedOutWhenDisabledProperty =
            DependencyProperty.Register(
                nameof(IsGreyedOutWhenDisabled),
                typeof(bool),
                typeof(SvgImageButton),
                new PropertyMetadata(true));

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SvgImageButtonAutomationPeer(this);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // ClickCount is 2 on the second press of a double click, so the command runs then,
            // with a null parameter. The first press was already handled as an ordinary press.
            if (e.ClickCount == 2)
            {
                DoubleClickCommand?.Execute(null);
            }

            // The base handler runs on every press, including the second press of a double click,
            // so normal button handling is not suppressed.
            base.OnPreviewMouseDown(e);
        }

        public double UniformSize
        {
            get => (double)GetValue(UniformSizeProperty);
            set => SetValue(UniformSizeProperty, value);
        }

        /// <summary>
        /// Defaults to null.
        /// </summary>
        public Brush HoverBrush
        {
            get => (Brush)GetValue(HoverBrushProperty);
            set => SetValue(HoverBrushProperty, value);
        }

        /// <summary>
        /// EdgeMode is the System.Windows.Media rendering enum; the default value is Unspecified.
        /// </summary>
        public EdgeMode EdgeMode
        {
            get => (EdgeMode)GetValue(EdgeModeProperty);
            set => SetValue(EdgeModeProperty, value);
        }

        public ICommand DoubleClickCommand
        {
            get => (ICommand)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public bool IsGreyedOutWhenDisabled
        {
            get => (bool)GetValue(IsGreyedOutWhenDisabledProperty);
            set => SetValue(IsGreyedOutWhenDisabledProperty, value);
        }

        private sealed class SvgImageButtonAutomationPeer : ButtonAutomationPeer
        {
            public SvgImageButtonAutomationPeer(Button owner)
                : base(owner)
            {
            }

            protected override string GetNameCore()
            {
                // Uses only the owner's explicit AutomationProperties.Name. With none set, the
                // name is empty rather than derived from the button's content.
                return AutomationProperties.GetName((DependencyObject)Owner);
            }
        }
    }
}
