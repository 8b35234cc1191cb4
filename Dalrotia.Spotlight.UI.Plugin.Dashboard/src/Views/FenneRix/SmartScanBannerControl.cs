/*
 * Exposes a SmartScanCommand dependency property, with no default value, and binds the inner
 * content to the control itself. The control's own DataContext stays inherited, so a parent can
 * bind the command from outside.
 */
using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    public partial class SmartScanBannerControl
    {
        public static readonly DependencyProperty SmartScanCommandProperty = DependencyProperty.Register(
            nameof(SmartScanCommand),
            typeof(ICommand),
            typeof(SmartScanBannerControl));

        public SmartScanBannerControl()
        {
            // Content exists only after InitializeComponent, and the following cast throws if the
            // root content is not a FrameworkElement.
            InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }

        public ICommand SmartScanCommand
        {
            get => (ICommand)GetValue(SmartScanCommandProperty);
            set => SetValue(SmartScanCommandProperty, value);
        }
    }
}
