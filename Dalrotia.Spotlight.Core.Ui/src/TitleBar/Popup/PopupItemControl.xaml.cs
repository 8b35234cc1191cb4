/*
 * Code-behind for a popup menu item control that exposes its state as WPF dependency properties.
 * XAML can bind a checked flag, a command with its parameter, display text, an object name and a
 * reference to the owning menu button. Each CLR property only wraps GetValue and SetValue on its
 * registered field. Unset values come from the metadata defaults: false, null or an empty string.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.Popup
{
    /// <summary>
    ///     Interaction logic for PopupItemControl.xaml
    /// </summary>
    public partial class PopupItemControl : ContainerControl
    {
        /// <summary>
        /// The CLR properties below are wrappers that read and write the dependency
        /// properties of the same names.
        /// </summary>
        public PopupItemControl()
        {
            // Loads and connects the control's XAML; this must run before any named parts of the
            // layout are used.
            InitializeComponent();
        }

        /// <summary>
        /// This value is stored in MenuCheckedProperty, so bindings to MenuChecked and the
        /// CLR property agree.
        /// </summary>
        public bool MenuChecked
        {
            get { return (bool)GetValue(MenuCheckedProperty); }
            set { SetValue(MenuCheckedProperty, value); }
        }

        /// <summary>
        /// WPF bindings and styles set the dependency property directly without calling these
        /// accessors, so any logic added to a setter would be skipped.
        /// </summary>
        public ICommand MenuCommand
        {
            get { return (ICommand)GetValue(MenuCommandProperty); }
            set { SetValue(MenuCommandProperty, value); }
        }

        public object MenuCommandParameter
        {
            get { return GetValue(MenuCommandParameterProperty); }
            set { SetValue(MenuCommandParameterProperty, value); }
        }

        public string MenuText
        {
            get { return (string)GetValue(MenuTextProperty); }
            set { SetValue(MenuTextProperty, value); }
        }

        /// <summary>
        /// While unset, this reads as string.Empty rather than null, because that is the metadata
        /// default.
        /// </summary>
        public string ObjectName
        {
            get { return (string)GetValue(ObjectNameProperty); }
            set { SetValue(ObjectNameProperty, value); }
        }

        /// <summary>
        /// Typed as object, so any owner can be stored here and callers must cast it themselves.
        /// </summary>
        public object ParentMenuBtn
        {
            get { return GetValue(ParentMenuBtnProperty); }
            set { SetValue(ParentMenuBtnProperty, value); }
        }

        #region Dependency properties

        /// <summary>
        /// The registration is static, so one definition serves every instance; the name string
        /// must match the CLR property name for XAML to find it.
        /// </summary>
        public static readonly DependencyProperty MenuCheckedProperty = DependencyProperty.Register(
            "MenuChecked",
            typeof(bool),
            typeof(PopupItemControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty MenuCommandParameterProperty = DependencyProperty.Register(
            "MenuCommandParameter",
            typeof(object),
            typeof(PopupItemControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty MenuCommandProperty = DependencyProperty.Register(
            "MenuCommand",
            typeof(ICommand),
            typeof(PopupItemControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty MenuTextProperty = DependencyProperty.Register(
            "MenuText",
            typeof(string),
            typeof(PopupItemControl),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ObjectNameProperty = DependencyProperty.Register(
            "ObjectName",
            typeof(string),
            typeof(PopupItemControl),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ParentMenuBtnProperty = DependencyProperty.Register(
            "ParentMenuBtn",
            typeof(object),
            typeof(PopupItemControl),
            new PropertyMetadata(null));

        #endregion Dependency properties
    }
}
