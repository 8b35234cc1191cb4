/*
 * Antivirus status view, exported through ExportEx. Its constructor takes the injected
 * StatusViewModel and sets it as the DataContext before InitializeComponent.
 */
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Status
{
    /// <summary>
    /// Interaction logic for Status.xaml
    /// </summary>
    [ExportEx]
    public partial class Status : UserControl
    {
        public Status(StatusViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
