/*
 * Hosts the duplicate file finder view. It assigns the injected view model as DataContext before
 * InitializeComponent, so bindings in the markup resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.DuplicateFileFinder
{
    [Export]
    public partial class DuplicateFileFinder : UserControl
    {
        public DuplicateFileFinder(DuplicateFileFinderViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
