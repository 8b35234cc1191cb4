using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    /// Interaction logic for PrivacyProfileExpert.xaml
    /// </summary>
    [Export]
    public partial class PrivacyProfileExpert : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the PrivacyProfileExpert class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public PrivacyProfileExpert(PrivacyProfileExpertViewModel viewModel)
        {
            // Assigning the view model before InitializeComponent lets the bindings resolve
            // against it when the XAML is loaded, with no second pass.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
