/*
 * Icon with a tooltip, where the icon, its size, the tooltip header, content, size limits and
 * style are all dependency properties that can be set or bound from markup. The constructor sets
 * the inner content's DataContext to the control, so the XAML binds straight to these properties.
 * HasHeaderText is worked out from TooltipHeader on every read and treats null, empty or
 * whitespace as no header. It is a plain property with no change notification of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    /// <summary>
    /// User control containing an info icon and enables setting a tooltip.
    /// </summary>
    public partial class InfoIcon : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Icon and TooltipContent are typed object, so they accept anything from a string to a
        /// visual element, and both default to null.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                "Icon",
                typeof(object),
                typeof(InfoIcon));

        /// <summary>
        /// No metadata is given, so InfoSize defaults to 0.0 until a value is supplied.
        /// </summary>
        public static readonly DependencyProperty InfoSizeProperty =
            DependencyProperty.Register(
                "InfoSize",
                typeof(double),
                typeof(InfoIcon));

        public static readonly DependencyProperty TooltipHeaderProperty =
            DependencyProperty.Register(
                "TooltipHeader",
                typeof(string),
                typeof(InfoIcon));

        public static readonly DependencyProperty TooltipContentProperty =
           DependencyProperty.Register(
               "TooltipContent",
               typeof(object),
               typeof(InfoIcon));

        /// <summary>
        /// The tooltip limits default to 320 wide and 420 high, in device-independent units, unless
        /// a value is set on the instance.
        /// </summary>
        public static readonly DependencyProperty TooltipMaxWidthProperty =
            DependencyProperty.Register(
                "TooltipMaxWidth",
                typeof(double),
                typeof(InfoIcon),
                new PropertyMetadata(320.0));

        public static readonly DependencyProperty TooltipMaxHeightProperty =
            DependencyProperty.Register(
                "TooltipMaxHeight",
                typeof(double),
                typeof(InfoIcon),
                new PropertyMetadata(420.0));

        /// <summary>
        /// The default is read only once, when the static field is initialized: it is the
        /// "RightArrowToolTip" application resource cast to Style. It is null if there is no
        /// current Application, the key is absent, or the resource is not a Style. Every instance
        /// shares that value, and later changes to the resource are not picked up.
        /// </summary>
        public static readonly DependencyProperty TooltipStyleProperty =
            DependencyProperty.Register(
                "TooltipStyle",
                typeof(object),
                typeof(InfoIcon),
                new PropertyMetadata(System.Windows.Application.Current?.Resources["RightArrowToolTip"] as Style));
        #endregion

        #region Properties
        /// <summary>
        /// Icon to be displayed.
        /// </summary>
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Icon size.
        /// </summary>
        public double InfoSize
        {
            get => (double)GetValue(InfoSizeProperty);
            set => SetValue(InfoSizeProperty, value);
        }

        /// <summary>
        /// Tooltip header.
        /// </summary>
        public string TooltipHeader
        {
            get => (string)GetValue(TooltipHeaderProperty);
            set => SetValue(TooltipHeaderProperty, value);
        }

        /// <summary>
        /// Tooltip content.
        /// </summary>
        public object TooltipContent
        {
            get => GetValue(TooltipContentProperty);
            set => SetValue(TooltipContentProperty, value);
        }

        /// <summary>
        /// Tooltip max width.
        /// </summary>
        public double TooltipMaxWidth
        {
            get => (double)GetValue(TooltipMaxWidthProperty);
            set => SetValue(TooltipMaxWidthProperty, value);
        }

        /// <summary>
        /// Tooltip max height
        /// </summary>
        public double TooltipMaxHeight
        {
            get => (double)GetValue(TooltipMaxHeightProperty);
            set => SetValue(TooltipMaxHeightProperty, value);
        }

        /// <summary>
        /// True if <see cref="TooltipHeader"/> is set.
        /// </summary>
        public bool HasHeaderText => !string.IsNullOrWhiteSpace(TooltipHeader);

        /// <summary>
        /// The style for the tooltip.
        /// </summary>
        public object TooltipStyle
        {
            get => GetValue(TooltipStyleProperty);
            set => SetValue(TooltipStyleProperty, value);
        }
        #endregion

        public InfoIcon()
        {
            // InitializeComponent has to come first because it creates Content. The DataContext is
            // then set on that inner element only.
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }
    }
}
