/*
 * Code-behind for a user control exported to the DryIoc container; it sets the injected driver
 * updater view model as its data context before loading its XAML.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    [ExportEx]
    public partial class DriverUpdater : UserControl
    {
        public DriverUpdater(DriverUpdaterViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
