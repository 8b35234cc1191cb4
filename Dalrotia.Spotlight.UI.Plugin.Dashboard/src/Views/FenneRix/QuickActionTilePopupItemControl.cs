/*
 * Popup item control exposing Text, Command, Icon and ParentMenuBtn as dependency properties. The
 * CLR wrappers only call GetValue and SetValue, so values set in XAML, by binding or by style all
 * pass through the WPF property system.
 */
using System.Windows;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    public partial class QuickActionTilePopupItemControl
    {
        /// <summary>
        /// Text and Icon default to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(QuickActionTilePopupItemControl),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Stays null until a command is assigned.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command",
            typeof(System.Windows.Input.ICommand),
            typeof(QuickActionTilePopupItemControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon",
            typeof(string),
            typeof(QuickActionTilePopupItemControl),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Typed as object, so any value can be stored and the getter returns it without a cast.
        /// </summary>
        public static readonly DependencyProperty ParentMenuBtnProperty = DependencyProperty.Register(
            "ParentMenuBtn",
            typeof(object),
            typeof(QuickActionTilePopupItemControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Sets no DataContext, so the control inherits its parent's.
        /// </summary>
        public QuickActionTilePopupItemControl()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public object ParentMenuBtn
        {
            get { return GetValue(ParentMenuBtnProperty); }
            set { SetValue(ParentMenuBtnProperty, value); }
        }
    }
}
