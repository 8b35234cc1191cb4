/*
 * WPF user control marked with ExportEx so the DryIoc container can build it and inject its
 * QuarantineDoneViewModel.
 */
using System.Windows;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Quarantine
{
    using System.Windows.Controls;

    [ExportEx]
    public partial class QuarantineDone : UserControl
    {
        public QuarantineDone(QuarantineDoneViewModel viewModel)
        {
            // The view model is set before the XAML loads, so its bindings find it at once.
            this.DataContext = viewModel;
            this.InitializeComponent();
        }
    }
}
