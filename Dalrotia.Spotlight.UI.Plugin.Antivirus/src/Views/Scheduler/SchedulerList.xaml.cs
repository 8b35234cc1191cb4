/*
 * Code-behind that binds the scheduler list view to its view model, which DryIoc supplies through
 * the constructor because of [ExportEx].
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Scheduler
{
    /// <summary>
    /// Interaction logic for SchedulerList.xaml
    /// </summary>
    [ExportEx]
    public partial class SchedulerList : UserControl
    {
        /// <summary>
        /// SchedulerList constructor
        /// </summary>
        /// <param name="viewModel">SchedulerListViewModel</param>
        public SchedulerList(SchedulerListViewModel viewModel)
        {
            // Assigned first so bindings built during InitializeComponent resolve against the view
            // model at once.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
