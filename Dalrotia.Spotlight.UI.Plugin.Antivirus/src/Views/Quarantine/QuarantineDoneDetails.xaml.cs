/*
 * WPF user control that the DryIoc container builds via ExportEx, taking its
 * QuarantineDoneDetailsViewModel as the data context.
 */
using System.Windows;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Quarantine
{
    using System.Windows.Controls;

    [ExportEx]
    public partial class QuarantineDoneDetails : UserControl
    {
        public QuarantineDoneDetails(QuarantineDoneDetailsViewModel viewModel)
        {
            // Assigned ahead of InitializeComponent so XAML bindings attach to the injected view
            // model while loading.
            this.DataContext = viewModel;
            this.InitializeComponent();
        }
    }
}
