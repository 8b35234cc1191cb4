using System.Windows;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    public partial class QuickActionTilePopupItemControl
    {
        /// <summary>
        /// Text and Icon default to an empty string, while Command and ParentMenuBtn default to
        /// null.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(QuickActionTilePopupItemControl),
            new PropertyMetadata(string.Empty));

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
        /// ParentMenuBtn is typed as object, so any element or value can be bound to it.
        /// </summary>
        public static readonly DependencyProperty ParentMenuBtnProperty = DependencyProperty.Register(
            "ParentMenuBtn",
            typeof(object),
            typeof(QuickActionTilePopupItemControl),
            new PropertyMetadata(null));

        /// <summary>
        /// No view model is injected here; values come from whatever the host sets on these
        /// properties.
        /// </summary>
        public QuickActionTilePopupItemControl()
        {
            InitializeComponent();
        }

        public string Text { get; set; }

        public System.Windows.Input.ICommand Command { get; set; }

        public string Icon { get; set; }

        public object ParentMenuBtn { get; set; }
    }
}
