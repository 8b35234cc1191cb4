/*
 * Hosts the password manager web page in the app's HTML view and connects it to a bridge obtained
 * from the factory. Showing the view builds the page URL and makes the browser visible. Closing
 * the page or running OK navigates back to the privacy tiles. The browser is hidden while an
 * embedded upsell runs or while feedback is in progress, and shown again when those end.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    [ExportEx(null, null, IfAlreadyExported.AppendNotKeyed)]
    public sealed class PasswordManagerViewModel : HtmlViewModelBase
    {
        public PasswordManagerViewModel(IFactory<IPasswordManagerHtmlBridge> bridgeFactory,
            IHtmlEventsHandlerBuilder htmlEventsHandlerBuilder,
            IPasswordManagerUrlFactory urlFactory,
            IInternetConnectionFeed connectionFeed,
            IViewResolver viewResolver,
            INavigationService navigationService,
            IEmbeddedBrowserStrategy purchasingStrategy,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            IFeedbackFlow feedbackFlow)
            : base(connectionFeed, viewResolver, telemetry, translator)
        {
            _bridgeFactory = bridgeFactory;
            _htmlEventsHandlerBuilder = htmlEventsHandlerBuilder;
            _urlFactory = urlFactory;
            _navigationService = navigationService;

            // All three subscriptions are registered for disposal with the view model. Upsell
            // Started hides the browser and Finishing shows it again. Feedback keeps it hidden
            // exactly while the state is Started, and any other state shows it.
            RegisterDisposable(
                Observable.FromEventPattern<EmbeddedUpsellFlowStartedEventArgs>(purchasingStrategy, nameof(purchasingStrategy.Started))
                    .Subscribe(_ =>
                    {
                        IsBrowserVisible = false;
                    }),
                Observable.FromEventPattern(purchasingStrategy, nameof(purchasingStrategy.Finishing))
                    .Subscribe(_ =>
                    {
                        IsBrowserVisible = true;
                    }),
                feedbackFlow.State.Subscribe(state => IsBrowserVisible = state != FeedbackFlowState.Started)
            );
        }

        public bool IsBrowserVisible
        {
            get => GetProperty<bool>();
            private set => SetProperty(value);
        }

        public override ICommand OkCommand => GetCommand(nameof(OkCommand), () => _navigationService.NavigateTo<PrivacyTilesViewModel>());

        public override void OnShowView(object previousViewModel)
        {
            // Passes the pair ("dalrotia-login", "builtin") as a URL parameter, marked as an
            // internal link of password manager type.
            SetupUrl(_urlFactory.Create(new UrlParams( ("dalrotia-login", "builtin") )
            {
                Source = UrlSource.InternalLink,
                Type = UrlType.PasswordManager
            }));
            // Visibility is forced back on before the base runs, even if an earlier upsell or
            // feedback left it hidden.
            IsBrowserVisible = true;
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// Each call asks the factory for a bridge instead of keeping one in a field.
        /// </summary>
        protected override IHtmlBridge CreateHtmlBridge() => _bridgeFactory.Create();

        protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
        {
            // Closing the page behaves like OK, navigating back to PrivacyTilesViewModel.
            OkCommand.Execute(null);
        }

        protected override void OnBeforeUrlSetup(IUrlDetails urlDetails)
        {
            // Builds a new events handler on each setup, with the factory's base URL and
            // "dalrotia.com" as the allowed URLs.
            EventsHandler = _htmlEventsHandlerBuilder
                .WithAllowedUrls(new[] { _urlFactory.BaseUrl, "dalrotia.com" })
                .Build();
        }

        private readonly IHtmlEventsHandlerBuilder _htmlEventsHandlerBuilder;
        private readonly IPasswordManagerUrlFactory _urlFactory;
        private readonly INavigationService _navigationService;
        private readonly IFactory<IPasswordManagerHtmlBridge> _bridgeFactory;
    }
}
