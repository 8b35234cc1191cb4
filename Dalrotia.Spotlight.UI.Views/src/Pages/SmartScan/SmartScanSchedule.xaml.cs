/*
 * Code-behind that binds the schedule view to its injected view model; the class is exported for
 * the container and takes dialog settings from the DialogConfiguration attribute.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan
{
    /// <summary>
    ///     Interaction logic for SmartScanSchedule.xaml
    /// </summary>
    [ExportEx]
    [DialogConfiguration(ViewModels.ViewModels.Pages.SmartScan.ModalDialogs.LogoVisibility.AllPages)]
    public partial class SmartScanSchedule: UserControl
    {
        /// <inheritdoc />
        public SmartScanSchedule(SmartScanScheduleViewModel dataContext)
        {
            // The view model is assigned before InitializeComponent, so XAML bindings resolve
            // against it as soon as they are created.
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
