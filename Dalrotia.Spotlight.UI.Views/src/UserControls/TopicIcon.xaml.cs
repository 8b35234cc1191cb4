/*
 * A WPF user control whose look is driven by dependency properties: margins, text and icon sizes,
 * label, description, tooltip, image path and an optional severity. IndicatorState is the only
 * input with logic; its change callback computes IsOk and HasIndicator, which the XAML can bind to
 * like any other property. No state lives outside the dependency property system, so styles,
 * bindings and animations can set every input.
 */
namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    using System.Windows;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using Common.Enumerations;
    using Styles.Controls;

    public partial class TopicIcon
    {
        /// <summary>
        /// Properties registered without metadata fall back to their type's default: a zero
        /// Thickness, a null string, or 0.0 for the double sizes.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty =
            DependencyProperty.Register(nameof(IconMargin), typeof(Thickness), typeof(TopicIcon));

        public static readonly DependencyProperty InfoIconProperty =
            DependencyProperty.Register(nameof(InfoIcon), typeof(string), typeof(TopicIcon));

        public static readonly DependencyProperty InfoSizeProperty =
            DependencyProperty.Register(nameof(InfoSize), typeof(double), typeof(TopicIcon));

        public static readonly DependencyProperty InfoMarginProperty =
            DependencyProperty.Register(nameof(InfoMargin), typeof(Thickness), typeof(TopicIcon));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(TopicIcon));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(TopicIcon));

        public static readonly DependencyProperty LabelSizeProperty =
            DependencyProperty.Register(nameof(LabelSize), typeof(double), typeof(TopicIcon));

        public static readonly DependencyProperty TooltipProperty =
            DependencyProperty.Register(nameof(Tooltip), typeof(string), typeof(TopicIcon));

        /// <summary>
        /// The callback runs only when the effective value changes, so setting the same severity
        /// twice does nothing. The colored-images resource is read only at that moment, so a later
        /// change to it shows only after the next state change.
        /// </summary>
        public static readonly DependencyProperty IndicatorStateProperty =
            DependencyProperty.Register(nameof(IndicatorState), typeof(Severity?), typeof(TopicIcon), new PropertyMetadata(OnIndicatorStateChanged));

        /// <summary>
        /// IsOk and HasIndicator are derived here and read-only, so they change only when
        /// IndicatorState changes.
        /// </summary>
        private static void OnIndicatorStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TopicIcon topicIcon)
            {
                // The cast expects the resource to exist and to be a Visibility. If
                // Application.Current is null, the null result fails to unbox.
                var visibility = (Visibility)Application.Current?.FindResource("UseColoredImagesForTopicIcon");

                // A null state compares as not equal to Severity.None, so IsOk is false when there
                // is no state.
                topicIcon.IsOk = topicIcon.IndicatorState == Severity.None;

                // When colored images are in use, the separate indicator is hidden whatever the
                // state is.
                topicIcon.HasIndicator = visibility != Visibility.Visible
                                         && topicIcon.IndicatorState.HasValue;
            }
        }

        /// <summary>
        /// Plain text with no callback; unlike IndicatorState, changing it recomputes nothing.
        /// </summary>
        public static readonly DependencyProperty IndicatorLabelProperty =
            DependencyProperty.Register(nameof(IndicatorLabel), typeof(string), typeof(TopicIcon));

        /// <summary>
        /// Both flags start false, so until IndicatorState is first set an icon reports neither an
        /// OK state nor an indicator.
        /// </summary>
        public static readonly DependencyPropertyKey IsOkPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsOk), typeof(bool), typeof(TopicIcon), new PropertyMetadata(false));

        /// <summary>
        /// Bindings and GetValue use this public identifier, while writes must go through the key.
        /// </summary>
        public static readonly DependencyProperty IsOkProperty = IsOkPropertyKey.DependencyProperty;

        public static readonly DependencyPropertyKey HasIndicatorPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(HasIndicator), typeof(bool), typeof(TopicIcon), new PropertyMetadata(false));

        public static readonly DependencyProperty HasIndicatorProperty = HasIndicatorPropertyKey.DependencyProperty;

        /// <summary>
        /// Kept as a string path, not an ImageSource object, and null by default, so the XAML
        /// decides how to load it.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(string), typeof(TopicIcon), new PropertyMetadata(null));

        /// <summary>
        /// The explicit default is the same zero Thickness the other margin properties get
        /// implicitly.
        /// </summary>
        public static readonly DependencyProperty IndicatorMarginProperty =
            DependencyProperty.Register(nameof(IndicatorMargin), typeof(Thickness), typeof(TopicIcon), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Own properties are exposed to the template by making the control the DataContext of its
        /// content.
        /// </summary>
        public TopicIcon()
        {
            // Must come first: the XAML load sets Content, which the next line reads and casts.
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }
        
        public Thickness IconMargin
        {
            // Each getter unboxes whatever the property store holds, so it returns the registered
            // default until a value is set.
            get => (Thickness)GetValue(IconMarginProperty);
            set => SetValue(IconMarginProperty, value);
        }

        public string InfoIcon
        {
            get => (string)GetValue(InfoIconProperty);
            set => SetValue(InfoIconProperty, value);
        }

        public double InfoSize
        {
            get => (double)GetValue(InfoSizeProperty);
            set => SetValue(InfoSizeProperty, value);
        }

        public Thickness InfoMargin
        {
            get => (Thickness)GetValue(InfoMarginProperty);
            set => SetValue(InfoMarginProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public double LabelSize
        {
            get => (double)GetValue(LabelSizeProperty);
            set => SetValue(LabelSizeProperty, value);
        }

        public string Tooltip
        {
            get => (string) GetValue(TooltipProperty);
            set => SetValue(TooltipProperty, value);
        }

        /// <summary>
        /// Worked cases: null gives IsOk false and HasIndicator false; Severity.None gives IsOk
        /// true and HasIndicator true unless colored images are visible; any other severity gives
        /// IsOk false.
        /// </summary>
        public Severity? IndicatorState
        {
            // The store holds either null or a boxed Severity, and both unbox to Severity? without
            // error.
            get => (Severity?)GetValue(IndicatorStateProperty);
            set => SetValue(IndicatorStateProperty, value);
        }

        public string IndicatorLabel
        {
            get => (string)GetValue(IndicatorLabelProperty);
            set => SetValue(IndicatorLabelProperty, value);
        }
        /// <summary>
        /// Only this class and subclasses may set it, through the key; outside code can only read
        /// or bind to it.
        /// </summary>
        public bool HasIndicator
        {
            // Reflects the last callback run, not the current resource value.
            get => (bool)GetValue(HasIndicatorProperty);
            protected set => SetValue(HasIndicatorPropertyKey, value);
        }

        /// <summary>
        /// True only when IndicatorState is exactly Severity.None; the resource check does not
        /// affect it.
        /// </summary>
        public bool IsOk
        {
            get => (bool)GetValue(IsOkProperty);
            protected set => SetValue(IsOkPropertyKey, value);
        }

        public string ImageSource
        {
            // Returns null until a value is set, from the explicit null default.
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Thickness IndicatorMargin
        {
            // A zero Thickness until set, so the indicator gets no extra spacing by default.
            get => (Thickness) GetValue(IndicatorMarginProperty);
            set => SetValue(IndicatorMarginProperty, value);

        }
    }
}
