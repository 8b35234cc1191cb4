/*
 * Code-behind that binds the scheduler add/edit view to its view model; [ExportEx] marks it for
 * registration with DryIoc, which supplies that view model through the constructor.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using DryIocAttributes;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scheduler.SchedulerAddEdit
{
    /// <summary>
    /// Interaction logic for SchedulerAddEdit.xaml
    /// </summary>
    [ExportEx]
    public partial class SchedulerAddEdit : UserControl
    {
        /// <summary>
        /// SchedulerAddEdit constructor
        /// </summary>
        /// <param name="viewModel">SchedulerAddEditViewModel</param>
        public SchedulerAddEdit(SchedulerAddEditViewModel viewModel)
        {
            // Set before InitializeComponent so bindings created while the XAML loads already see
            // the view model.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
