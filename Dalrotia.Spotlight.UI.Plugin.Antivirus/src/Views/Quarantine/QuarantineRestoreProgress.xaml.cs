/*
 * WPF user control created by the DryIoc container, which supplies the
 * QuarantineRestoreProgressViewModel its XAML binds to.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Quarantine
{
    [ExportEx]
    public partial class QuarantineRestoreProgress : UserControl
    {
        public QuarantineRestoreProgress(QuarantineRestoreProgressViewModel viewModel)
        {
            // Done before InitializeComponent so bindings created during loading already point at
            // this view model.
            this.DataContext = viewModel;

            this.InitializeComponent();
        }
    }
}
