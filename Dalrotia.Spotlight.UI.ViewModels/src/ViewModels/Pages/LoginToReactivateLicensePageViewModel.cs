/*
 * Hosts an HTML login page inside the main window for reactivating a license. The page URL is
 * built from the OAuth parameters with an action parameter. The constructor loads that URL, and
 * OnBeforeUrlSetup installs a handler that bumps a shown-count in the state model each time the
 * target page finishes loading. When the HTML view closes, the page is hidden, a cancel reason
 * completes the state model flow, and the main window closes. A notification close strategy is
 * pushed on show and popped when hiding starts, so these must stay paired.
 */
using Dalrotia.Spotlight.Common.Interface.Services.LogoutDetection;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using System;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Windows;
using DryIocAttributes;
using Prism.Commands;
using Prism.Events;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
	[ExportEx(typeof(ILoginToReactivateLicensePageViewModel))]
    [ExportEx(typeof(LoginToReactivateLicensePageViewModel))]
    [Navigation(null)]
	internal sealed class LoginToReactivateLicensePageViewModel : HtmlViewModelBase, ILoginToReactivateLicensePageViewModel
	{
		private readonly IStateModelServiceClient _stateModel;
		private readonly IHtmlEventsHandlerBuilder _htmlEventsHandlerBuilder;
        private readonly IMainWindowModel _mainWindowModel;
		private readonly IWindowCloseStrategy _windowCloseStrategy;

		public LoginToReactivateLicensePageViewModel(
			IInternetConnectionFeed connectionFeed,
			IViewResolver viewResolver,
			IUrlFactory urlFactory,
			IStateModelServiceClient stateModel,
			IHtmlEventsHandlerBuilder htmlEventsHandlerBuilder,
			IEventAggregator eventAggregator,
			IMainWindowModel mainWindowModel,
			IFactory<string, NotificationWindowCloseStrategy> closeStrategyFactory)
			: base(connectionFeed, viewResolver)
		{
			_stateModel = stateModel;
			_htmlEventsHandlerBuilder = htmlEventsHandlerBuilder;

			_mainWindowModel = mainWindowModel;
			// The strategy is created once, so the pop in OnStartHidingView removes the same
			// instance the push in OnShowView added.
			_windowCloseStrategy = closeStrategyFactory.Create("login_to_reactive_license_close");

			// The page URL is set up during construction, before the view is ever shown.
			LoadHtmlPage(urlFactory);

			// OK closes the main window directly, with no state model call and no telemetry.
			OkCommand = new DelegateCommand(_mainWindowModel.Close);
		}

		// ReSharper disable once MemberCanBePrivate.Global => used in XAML
		public bool IsHtmlPageVisible
		{
			get { return _isHtmlPageVisible; }
			set { SetProperty(ref _isHtmlPageVisible, value); }
		}

		public override void OnShowView(object previousViewModel)
		{
			_mainWindowModel.PushCloseStrategy(_windowCloseStrategy);
			base.OnShowView(previousViewModel);
		}

		public override void OnStartHidingView(object newViewModel)
		{
			_mainWindowModel.PopCloseStrategy(_windowCloseStrategy);
			base.OnStartHidingView(newViewModel);
		}
		
		public override ICommand OkCommand { get; }

        /// <summary>
        /// The page starts visible. OnCloseHtmlView is the only place that hides it.
        /// </summary>
        private bool _isHtmlPageVisible = true;

		protected override void OnBeforeUrlSetup(IUrlDetails urlDetails)
		{
			base.OnBeforeUrlSetup(urlDetails);

			// The URI is captured so the document-complete handler compares against the page this
			// setup requested.
			var targetUrl = urlDetails.Uri;

			EventsHandler = _htmlEventsHandlerBuilder
				.WithDocumentComplete((url, documentHandle) =>
				{
					// Only a load of that exact absolute URI counts, compared case-insensitively.
					// A document completing at a redirected or different URL leaves the count
					// unchanged.
					if (url.Equals(targetUrl.AbsoluteUri, StringComparison.OrdinalIgnoreCase))
					{
						_stateModel.IncreaseLoginPageShownCount();
					}
				})
				.Build();
		}

		protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
		{
			// The HTML page is hidden first. The close reason is then handled before the window
			// closes and the base handler runs.
			IsHtmlPageVisible = false;
			HandleCloseReason(args);

			_mainWindowModel.Close();

			base.OnCloseHtmlView(sender, args);
		}
		
		private void HandleCloseReason(CloseHtmlViewEventArgs args)
		{
			// Only this reason, in any letter case, completes the flow. Any other reason just
			// closes the window.
			if (args.Info.Equals("cancel reactivate license", StringComparison.OrdinalIgnoreCase))
			{
				_stateModel.CompleteFlow();
			}
		}



		private void LoadHtmlPage(IUrlFactory urlFactory)
		{
			// The factory builds the login URL from the OAuth parameters plus the action parameter
			// "login_reactivate_license".
			SetupUrl(urlFactory.Create(UrlParams.OAuth.WithParam("action", "login_reactivate_license")));
			IsHtmlPageVisible = true;
		}
	}
}
