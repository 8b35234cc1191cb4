using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    ///     Interaction logic for PrivacyProfileStatus.xaml
    /// </summary>
    [Export]
    public partial class PrivacyProfileStatus : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the PrivacyProfileStatus class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public PrivacyProfileStatus(PrivacyProfileStatusViewModel viewModel)
        {
            // The view model is set before InitializeComponent so that the bindings from the XAML
            // find it on creation.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
