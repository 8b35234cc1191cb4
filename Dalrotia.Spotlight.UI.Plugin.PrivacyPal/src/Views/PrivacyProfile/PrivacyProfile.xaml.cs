/*
 * Hosts the privacy profile view, assigning the injected view model as DataContext before the XAML
 * content is loaded.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    /// Interaction logic for PrivacyProfile.xaml
    /// </summary>
    [Export]
    public partial class PrivacyProfile : UserControl
    {
        public PrivacyProfile(PrivacyProfileViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
