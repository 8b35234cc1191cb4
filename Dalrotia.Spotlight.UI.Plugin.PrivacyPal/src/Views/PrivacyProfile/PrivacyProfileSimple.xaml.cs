using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    /// Interaction logic for PrivacyProfileSimple.xaml
    /// </summary>
    [Export]
    public partial class PrivacyProfileSimple : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the PrivacyProfileSimple class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public PrivacyProfileSimple(PrivacyProfileSimpleViewModel viewModel)
        {
            // The view model is set before InitializeComponent so that the bindings from the XAML
            // find it on creation.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
