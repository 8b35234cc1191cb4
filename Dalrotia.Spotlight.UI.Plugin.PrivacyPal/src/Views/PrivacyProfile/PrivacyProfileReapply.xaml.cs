using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    /// Interaction logic for PrivacyProfileReapply.xaml
    /// </summary>
    [ExportEx]
    public partial class PrivacyProfileReapply
    {
        /// <summary>
        /// Initializes a new instance of the PrivacyProfileReapply class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public PrivacyProfileReapply(PrivacyProfileReapplyViewModel viewModel)
        {
            // The view model is assigned first so that bindings built by InitializeComponent see
            // it immediately.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
