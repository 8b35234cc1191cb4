using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    /// Interaction logic for PrivacyProfileIntro.xaml
    /// </summary>
    [ExportEx]
    public partial class PrivacyProfileIntro
    {
        /// <summary>
        /// Initializes a new instance of the PrivacyProfileIntro class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public PrivacyProfileIntro(PrivacyProfileIntroViewModel viewModel)
        {
            // The view model is assigned first so that bindings built by InitializeComponent see
            // it immediately.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
