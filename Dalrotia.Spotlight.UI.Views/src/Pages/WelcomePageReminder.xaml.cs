/*
 * Binds the reminder welcome markup to a WelcomePageReminderViewModel from the container, setting
 * it as data context before the markup loads. The attribute declares no title-bar actions and a
 * collapsed left menu.
 */
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageReminder.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(TitleBarActions.None, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageReminder : UserControl
    {
        public WelcomePageReminder(WelcomePageReminderViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
