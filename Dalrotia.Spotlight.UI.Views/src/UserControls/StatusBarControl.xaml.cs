/*
 * Provides the bindable settings of a status bar as dependency properties: title, subtitle, icon,
 * two buttons with their commands, the bar style and the button style. The constructor points the
 * DataContext of the XAML content root at the control itself, so bindings inside the template read
 * these properties directly. The control's own DataContext stays inherited from its parent, so
 * bindings a parent sets on these properties still resolve against the parent's data. Only
 * CustomIcon has a change callback, which copies the new string into the SVGImage named
 * imgCustomIcon.
 */
namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    using System.Windows;
    using System.Windows.Input;
    using Common.Enumerations;
    using Spotlight.UI.Styles.Controls;
    using SVGImage.SVG;

    /// <summary>Interaction logic for StatusBarControl.xaml</summary>
    public partial class StatusBarControl
    {
        #region Static

        /// <summary>
        /// The property is registered with type string, so a value must be a string or null. Each
        /// change runs CustomIconChangedCallback.
        /// </summary>
        public static readonly DependencyProperty CustomIconProperty =
            DependencyProperty.Register(nameof(CustomIcon), typeof(string), typeof(StatusBarControl), new PropertyMetadata(null, CustomIconChangedCallback));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(StatusBarControl));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(StatusBarControl));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(StatusBarControl));

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(StatusBarControl));

        public static readonly DependencyProperty StatusBarStyleProperty =
            DependencyProperty.Register(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarControl));

        public static readonly DependencyProperty LinkButtonTextProperty =
            DependencyProperty.Register(nameof(LinkButtonText), typeof(string), typeof(StatusBarControl));

        public static readonly DependencyProperty LinkButtonCommandProperty =
            DependencyProperty.Register(nameof(LinkButtonCommand), typeof(ICommand), typeof(StatusBarControl));

        /// <summary>
        /// The default style is looked up in the application resources once, when the static field
        /// is initialized. With no current Application the default is null, and later edits to that
        /// resource do not change the default.
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register(nameof(ButtonStyle), typeof(Style), typeof(StatusBarControl), new PropertyMetadata(Application.Current?.Resources["PrimaryButtonWithProgress"]));

        public static readonly DependencyProperty CustomIconDataTemplateProperty =
            DependencyProperty.Register(nameof(CustomIconDataTemplate), typeof(DataTemplate), typeof(StatusBarControl));

        #endregion

        public StatusBarControl()
        {
            // Content must be a FrameworkElement here, or the cast throws. The DataContext is set
            // on the content rather than on the control so that the control keeps its inherited
            // DataContext.
            this.InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }

        #region CustomProperties

        public object CustomIcon
        {
            get => GetValue(CustomIconProperty);
            set => SetValue(CustomIconProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public StatusBarStyle StatusBarStyle
        {
            get => (StatusBarStyle)GetValue(StatusBarStyleProperty);
            set => SetValue(StatusBarStyleProperty, value);
        }

        public string LinkButtonText
        {
            get => (string)GetValue(LinkButtonTextProperty);
            set => SetValue(LinkButtonTextProperty, value);
        }

        public ICommand LinkButtonCommand
        {
            get => (ICommand)GetValue(LinkButtonCommandProperty);
            set => SetValue(LinkButtonCommandProperty, value);
        }

        public DataTemplate CustomIconDataTemplate
        {
            get => (DataTemplate)GetValue(CustomIconDataTemplateProperty);
            set => SetValue(CustomIconDataTemplateProperty, value);
        }

        public Style ButtonStyle
        {
            get => (Style)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        #endregion

        #region CallBacks

        private static void CustomIconChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is StatusBarControl currentStatusBar)
            {
                // FindName searches the control's name scope. If no SVGImage is found under that
                // name, the new value is ignored.
                if (currentStatusBar.FindName("imgCustomIcon") is SVGImage customIcon)
                {
                    // A value that is not a string becomes a null Source.
                    customIcon.Source = args.NewValue as string;
                }
            }
        }
        #endregion
    }
}
