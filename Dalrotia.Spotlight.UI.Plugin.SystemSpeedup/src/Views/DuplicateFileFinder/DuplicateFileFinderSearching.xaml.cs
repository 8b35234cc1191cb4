/*
 * Hosts the duplicate search progress view. The constructor sets the supplied view model as
 * DataContext, then loads the markup so bindings attach to it.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.DuplicateFileFinder
{
    [Export]
    public partial class DuplicateFileFinderSearching : UserControl
    {
        public DuplicateFileFinderSearching(DuplicateFileFinderSearchingViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
