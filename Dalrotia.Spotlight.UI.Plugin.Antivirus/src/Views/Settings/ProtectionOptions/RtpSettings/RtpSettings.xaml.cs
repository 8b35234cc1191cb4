/*
 * Code-behind that binds the RtpSettings markup to an injected view model and exposes
 * OpenPopupCommand; [Export] with transient reuse gives every resolution a new view.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.RtpSettings;
using DryIocAttributes;
using Prism.Commands;


namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.RtpSettings
{
    /// <summary>
    /// Interaction logic for RtpSettings.xaml
    /// </summary>
    [Export]
    [Reuse(ReuseType.Transient)]
    public partial class RtpSettings : UserControl
    {
        /// <summary>
        /// Kept in a field as well as in DataContext, so code-behind can reach the view model
        /// directly.
        /// </summary>
        private RtpSettingsViewModel _viewModel;

        public RtpSettings(RtpSettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = _viewModel;
            InitializeComponent();
        }



        /// <summary>
        /// Each read of this property builds a new DelegateCommand that calls OpenPopup.
        /// </summary>
        public DelegateCommand OpenPopupCommand => new DelegateCommand(OpenPopup);

        private void OpenPopup() 
        {
        }
    }
}
