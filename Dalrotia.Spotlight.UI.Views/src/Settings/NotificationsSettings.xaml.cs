using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for NotificationsSettings.xaml
    /// </summary>
    [Export]
    public partial class NotificationsSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsSettings"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public NotificationsSettings(NotificationsSettingsViewModel viewModel)
        {
            // The view model is set before markup loads so bindings find it on first evaluation.
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
