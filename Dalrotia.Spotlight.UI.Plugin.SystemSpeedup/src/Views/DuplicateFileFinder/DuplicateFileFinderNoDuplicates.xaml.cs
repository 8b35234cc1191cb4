/*
 * Hosts the view shown when no duplicates are found. The injected view model becomes the
 * DataContext before InitializeComponent builds the markup's bindings.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.DuplicateFileFinder
{
    [Export]
    public partial class DuplicateFileFinderNoDuplicates : UserControl
    {
        public DuplicateFileFinderNoDuplicates(DuplicateFileFinderNoDuplicatesViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
