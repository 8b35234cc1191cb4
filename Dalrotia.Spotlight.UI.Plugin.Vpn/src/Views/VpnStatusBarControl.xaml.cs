/*
 * Defines a reusable VPN status bar control whose title, subtitle, button text, button command,
 * button-enabled flag, style and loading visibility are dependency properties. The parent sets or
 * binds these properties on the control. The control's own XAML binds to them because the root
 * content's DataContext is the control itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    /// <summary>
    /// Interaction logic for VpnStatusBarControl.xaml
    /// </summary>
    public partial class VpnStatusBarControl : UserControl
    {
        public VpnStatusBarControl()
        {
            // InitializeComponent must run first, because it creates the Content used on the next
            // line. Only the root content's DataContext is pointed at this control. The control's
            // own DataContext still comes from its parent, so bindings placed on the control by
            // outside XAML resolve against the parent's view model.
            InitializeComponent();

            (Content as FrameworkElement).DataContext = this;
        }


        /// <summary>
        /// None of these properties is registered with metadata, so each starts at its type's
        /// default: null for the strings and the command, false for StatusButtonEnabled, the enum's
        /// zero value for StatusBarStyle, and Visible for StatusBarLoading.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(VpnStatusBarControl));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register("SubTitle", typeof(string), typeof(VpnStatusBarControl));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(VpnStatusBarControl));

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(VpnStatusBarControl));

        public static readonly DependencyProperty StatusButtonEnabledProperty =
            DependencyProperty.Register("StatusButtonEnabled", typeof(bool), typeof(VpnStatusBarControl));

        public static readonly DependencyProperty StatusBarStyleProperty =
            DependencyProperty.Register("StatusBarStyle", typeof(VpnStatusBarStyle), typeof(VpnStatusBarControl));

        public static readonly DependencyProperty StatusBarLoadingProperty =
            DependencyProperty.Register("StatusBarLoading", typeof(Visibility), typeof(VpnStatusBarControl));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        /// <summary>
        /// The command is exposed for the inner button to bind to; whether the button is clickable
        /// is governed separately by StatusButtonEnabled.
        /// </summary>
        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public bool StatusButtonEnabled
        {
            get { return (bool)GetValue(StatusButtonEnabledProperty); }
            set { SetValue(StatusButtonEnabledProperty, value); }
        }

        public VpnStatusBarStyle StatusBarStyle
        {
            get { return (VpnStatusBarStyle)GetValue(StatusBarStyleProperty); }
            set { SetValue(StatusBarStyleProperty, value); }
        }

        public Visibility StatusBarLoading
        {
            get { return (Visibility)GetValue(StatusBarLoadingProperty); }
            set { SetValue(StatusBarLoadingProperty, value); }
        }
    }
}
