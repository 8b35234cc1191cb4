/*
 * Shows the user registration page in an HTML view and lets callers await whether it loaded.
 * SetupUrlAsync returns a task that completes with true on document complete or false on a
 * navigation error, through the handler built in OnBeforeUrlSetup. Closing the page navigates back
 * and raises Closed with Registered or Unknown. Hiding closes the web page, returns the plans page
 * to its Init URL and ends the registration flow.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Dalrotia.Spotlight.Core.Ui.Navigation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    [ExportEx]
    [ExportEx(typeof(IRegisterPageViewModel))]
    [Navigation(null)]
    public class RegisterPageViewModel : HtmlViewModelBase, IRegisterPageViewModel
    {
        /// <summary>
        /// Guards the check and swap of _urlSetupCompletionSource in SetupUrlAsync.
        /// </summary>
        private readonly object _lock = new object();
        private readonly IHtmlEventsHandlerBuilder _htmlEventsHandlerBuilder;
        private readonly IUrlFactory _urlFactory;
        private readonly IMainContent _mainContent;
        private readonly INavigationService _navigationService;
        private readonly IUserRegistrationFlow _registrationFlow;
        private readonly IPlansPageViewModel _plansPage;

        /// <summary>
        /// Completed by the handler built in OnBeforeUrlSetup; replaced only after it has
        /// completed.
        /// </summary>
        private TaskCompletionSource<bool> _urlSetupCompletionSource = new TaskCompletionSource<bool>();

        public RegisterPageViewModel(
            IHtmlEventsHandlerBuilder htmlEventsHandlerBuilder,
            IInternetConnectionFeed connectionFeed,
            IViewResolver viewResolver,
            IUrlFactory urlFactory,
            IMainContent mainContent,
            INavigationService navigationService,
            IUserRegistrationFlow registrationFlow,
            IPlansPageViewModel plansPage)
            : base(connectionFeed, viewResolver)
        {
            _htmlEventsHandlerBuilder = htmlEventsHandlerBuilder;
            _urlFactory = urlFactory;
            _mainContent = mainContent;
            _navigationService = navigationService;
            _registrationFlow = registrationFlow;
            _plansPage = plansPage;
        }

        public override ICommand OkCommand => GetCommand("OkCommand", () => Closed?.Invoke(this,ClosingReason.Unknown));

        public event EventHandler<ClosingReason> Closed;

        /// <summary>
        /// A new source is created only when the last one has completed. Calls made while a load is
        /// still pending share the same task, which completes with the first DocumentComplete or
        /// NavigateError result.
        /// </summary>
        public Task<bool> SetupUrlAsync(UrlParams urlParams)
        {
            lock (_lock)
            {
                // Init TCS when it is completed
                if (_urlSetupCompletionSource.Task.IsCompleted)
                    _urlSetupCompletionSource = new TaskCompletionSource<bool>();

                SetupUrl(_urlFactory.Create(urlParams));
                return _urlSetupCompletionSource.Task;
            }
        }

        /// <summary>
        /// Closes the web page, sends the plans page back to its Init URL and ends the registration
        /// flow, in that order, before the base hide.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            _mainContent.CloseWebPage();
            _plansPage.SetupUrl(_urlFactory.Create(UrlParams.Init));
            _registrationFlow.Terminate();
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Each setup builds a handler limited to the listed allowed URL. A completed document sets
        /// true and a navigation error sets false; TrySetResult ignores any result after the first.
        /// </summary>
        protected override void OnBeforeUrlSetup(IUrlDetails urlDetails)
        {
            EventsHandler = _htmlEventsHandlerBuilder.WithAllowedUrls(new[] { "vendor.example" })
                .WithDocumentComplete((absoluteUrl, _) => { _urlSetupCompletionSource.TrySetResult(true); })
                .WithNavigateError((uri, status) => { _urlSetupCompletionSource.TrySetResult(false); })
                .Build();
        }

        /// <summary>
        /// Navigates back before raising Closed; only the info "registered" gives
        /// ClosingReason.Registered, anything else gives Unknown.
        /// </summary>
        protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
        {
            _navigationService.NavigateBack();
            var reason = args.Info == "registered" ? ClosingReason.Registered : ClosingReason.Unknown;
            Closed?.Invoke(this, reason);
        }
    }
}
