using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.FileShredder
{
    /// <summary>
    /// Interaction logic for FileShredderProgress.xaml
    /// </summary>
    [ExportEx]
    public partial class FileShredderProgress : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the FileShredderProgress class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public FileShredderProgress(FileShredderProgressViewModel viewModel)
        {
            // The view model is assigned before the XAML loads so that bindings resolve against it
            // from the start.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
