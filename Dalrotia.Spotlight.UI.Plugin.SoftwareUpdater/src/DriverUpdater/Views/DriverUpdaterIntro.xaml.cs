/*
 * Exported view whose constructor sets the injected intro view model as data context before
 * InitializeComponent, so bindings resolve against it.
 */
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    [ExportEx]
    public partial class DriverUpdaterIntro
    {
        public DriverUpdaterIntro(DriverUpdaterIntroViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
