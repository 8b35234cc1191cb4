using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.FileShredder
{
    /// <summary>
    /// Interaction logic for FileShredder.xaml
    /// </summary>
    [ExportEx]
    public partial class FileShredder : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the FileShredder class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public FileShredder(FileShredderViewModel viewModel)
        {
            // The DataContext goes in first so that bindings created by InitializeComponent attach
            // to this view model straight away.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
