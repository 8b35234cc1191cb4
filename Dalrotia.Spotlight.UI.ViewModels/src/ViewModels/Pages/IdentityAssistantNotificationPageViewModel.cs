/*
 * Shows a notification page that promotes the Identity Assistant and offers two commands. Discover
 * sends telemetry, navigates to the dashboard and then dispatches an app command that opens the
 * upsell. Dismiss sends telemetry and closes the main window. While the page is visible, a
 * notification close strategy sits on the main window model: it is pushed when the view is shown
 * and popped when hiding starts, so those two calls must stay paired. Each showing also records a
 * flag in user settings.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Windows;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using DryIoc;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
	/// <summary>
	/// Promotion upsell for the Identity Assitant
	/// </summary>

	[ExportEx(typeof(IIdentityAssistantNotificationPageViewModel))]
	[ExportEx(typeof(IdentityAssistantNotificationPageViewModel))]
	[Navigation((Type)null)]
	internal sealed class IdentityAssistantNotificationPageViewModel : StartPageViewModel, IIdentityAssistantNotificationPageViewModel
	{
		private readonly IMainWindowModel _mainWindowModel;
		private readonly IAppCommandsDispatcher _appCommandsDispatcher;
		private readonly IWindowCloseStrategy _windowCloseStrategy;
		

		#region Constructors

		public IdentityAssistantNotificationPageViewModel(
			ICurrentUserSettings userSettings,
			INavigationService navigationService,
			ISmartScanFlow smartScanFlow,
			IMainWindowModel mainWindowModel,
			IAppCommandsDispatcher appCommandsDispatcher,
			IFactory<string, NotificationWindowCloseStrategy> closeStrategyFactory)
			: base(userSettings, navigationService, smartScanFlow)
		{
			_mainWindowModel = mainWindowModel;
			_appCommandsDispatcher = appCommandsDispatcher;
			// The strategy is created once per view model, so the instance popped in
			// OnStartHidingView is the same one pushed in OnViewIsShown.
			_windowCloseStrategy = closeStrategyFactory.Create("identity_assistant_notification_close");
			// Discover runs as an awaited task because it ends by dispatching an async app
			// command. Dismiss is synchronous.
			DiscoverCommand = new AsyncCommand(NavigateToIdentityAssistantAsync);
			DismissCommand = new DelegateCommand(Close);
		}

		#endregion
		
		#region Public Commands

		public ICommand DiscoverCommand { get; }

		public ICommand DismissCommand { get; }
		
		#endregion

		#region Public methods

		public override void OnViewIsShown()
		{
			// The push happens before the base call, so the strategy is already in place once the
			// page counts as shown.
			_mainWindowModel.PushCloseStrategy(_windowCloseStrategy);
			// True is written on every showing, not just the first.
			UserSettings.Write(SettingsSections.Ui, "IdentityAssistantNotificationShown", true);
			base.OnViewIsShown();
		}

		public override void OnStartHidingView(object newViewModel)
		{
			// This pops the instance pushed in OnViewIsShown, so the main window stops using this
			// page's close behaviour once the page starts hiding.
			_mainWindowModel.PopCloseStrategy(_windowCloseStrategy);
			base.OnStartHidingView(newViewModel);
		}

		#endregion
		
		#region Private methods

		private async Task NavigateToIdentityAssistantAsync()
		{
			TelemetryService.ButtonClick(new TelemetryButtonClickArgs
			{
				ButtonName = "identity_assistant_notification_discover"
			});
			// Navigation is requested before the dispatch is awaited, so the upsell command runs
			// after the dashboard has been asked for.
			NavigationService.NavigateToDashboard();
			await _appCommandsDispatcher.DispatchAsync("OpenIdentityAssistantUpsellCommand");
		}

		private void Close()
		{
			TelemetryService.ButtonClick(new TelemetryButtonClickArgs
			{
				ButtonName = "identity_assistant_notification_dismiss"
			});
			// The close goes through the main window model while this page's close strategy is
			// still pushed.
			_mainWindowModel.Close();
		}

		#endregion
		
	}
}
