/*
 * Hosts the file type selection step. The view model arrives through the constructor and becomes
 * the DataContext before InitializeComponent loads the markup.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.DuplicateFileFinder
{
    [Export]
    public partial class DuplicateFileFinderChooseFileTypes : UserControl
    {
        public DuplicateFileFinderChooseFileTypes(DuplicateFileFinderChooseFileTypesViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
