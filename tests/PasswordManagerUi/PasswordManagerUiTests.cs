using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Commands;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Moq;
using Prism.Ioc;
using Xunit;

namespace Spotlight.Tests.PasswordManagerUi
{
    // The password manager plug-in of the main window: the identity assistant's onboarding pages
    // and its activation, the identity assistant as the service reports it
    // (IIdentityAssistantServiceClient), the tiles, their commands and the main menu entry.
    public class PasswordManagerUiTests
    {
        private readonly Mock<IIdentityAssistantServiceClient> _identityAssistant = new Mock<IIdentityAssistantServiceClient>();
        private readonly Mock<IReadOnlyProductFeatureSet> _features = new Mock<IReadOnlyProductFeatureSet>();
        private readonly Mock<INavigationService> _navigation = new Mock<INavigationService>();

        private IdentityAssistantIntroViewModel Intro(IUpsellFlow upsell, IIdentityAssistantLogic logic, IPlansPageViewModel plans)
        {
            var translator = new Mock<ITranslator>();
            translator.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            var pages = new Mock<IIdentityAssistantNavigationContainer>();
            pages.Setup(p => p.WhatIsViewModel).Returns(new IdentityAssistantIntroWhatIsViewModel());
            pages.Setup(p => p.WhatMonitorsViewModel).Returns(new IdentityAssistantIntroWhatMonitorsViewModel());
            pages.Setup(p => p.PlansPageViewModel).Returns(plans);
            return new IdentityAssistantIntroViewModel(new Mock<ITelemetryServiceClient>().Object, translator.Object, _navigation.Object,
                upsell, new Mock<IProduct>().Object, new Mock<IMessageBox>().Object, new Mock<IIdentityAssistantUrlFactory>().Object,
                logic, pages.Object);
        }

        private IdentityAssistantLogic Logic(IDashboardUrlService urls = null, IProductUrlManager productUrls = null) =>
            new IdentityAssistantLogic(_identityAssistant.Object, urls ?? new Mock<IDashboardUrlService>().Object,
                productUrls ?? new Mock<IProductUrlManager>().Object, _features.Object);

        [Fact]
        public void Onboarding_StepsThroughItsPages_OneSelectedAtATime()
        {
            var intro = Intro(new Mock<IUpsellFlow>().Object, new Mock<IIdentityAssistantLogic>().Object, new Mock<IPlansPageViewModel>().Object);
            var whatIs = intro.SubPages[0];
            var whatMonitors = intro.SubPages[1];
            Assert.Same(whatIs, intro.ActiveSubPage);
            Assert.True(whatIs.IsSelected);

            intro.GoToNextSubPageCommand.Execute(null);
            Assert.Same(whatMonitors, intro.ActiveSubPage);
            Assert.False(whatIs.IsSelected);
            Assert.True(whatMonitors.IsSelected);

            // The steps go round at both ends.
            intro.GoToNextSubPageCommand.Execute(null);
            Assert.Same(whatIs, intro.ActiveSubPage);
            intro.GoToPreviousSubPageCommand.Execute(null);
            Assert.Same(whatMonitors, intro.ActiveSubPage);

            intro.GoToSubPageCommand.Execute(whatIs);
            Assert.Same(whatIs, intro.ActiveSubPage);
            Assert.False(whatMonitors.IsSelected);
        }

        [Fact]
        public async Task Onboarding_Activation_LeavesForThePrivacyTilesOrTheWebDashboard()
        {
            var upsell = new Mock<IUpsellFlow>();
            var logic = new Mock<IIdentityAssistantLogic>();
            var plans = new Mock<IPlansPageViewModel>();
            var intro = Intro(upsell.Object, logic.Object, plans.Object);

            // A purchase made while the identity assistant is shown returns to the privacy tiles.
            upsell.Setup(u => u.RunAsync(UrlSource.IdentityAssistant, null, null)).ReturnsAsync(PurchaseFlowResult.Purchased);
            _navigation.Setup(n => n.CurrentViewKey).Returns("IdentityAssistantProxy");
            await intro.ActivateAsync();
            _navigation.Verify(n => n.NavigateTo<PrivacyTilesViewModel>(), Times.Once);

            // The plans page closed with the request to open the identity assistant opens its web
            // dashboard; a purchase after the user went elsewhere does not pull them back.
            var purchase = new TaskCompletionSource<PurchaseFlowResult>();
            upsell.Setup(u => u.RunAsync(UrlSource.IdentityAssistant, null, null)).Returns(purchase.Task);
            _navigation.Setup(n => n.CurrentViewKey).Returns("PrivacyTiles");
            var activation = intro.ActivateAsync();
            plans.Raise(p => p.Closing += null, new CloseHtmlViewEventArgs { Info = "open identity assistant" });
            purchase.SetResult(PurchaseFlowResult.Purchased);
            await activation;

            logic.Verify(l => l.OpenWebDashboard(), Times.Once);
            _navigation.Verify(n => n.NavigateTo<PrivacyTilesViewModel>(), Times.Exactly(2));
        }

        [Fact]
        public void IdentityAssistant_AvailableWithTheFeatureWhereTheServiceSupportsIt_LicensedOnlyWhenPaid()
        {
            var logic = Logic();
            _identityAssistant.Setup(s => s.IsSupported()).Returns(new DefaultResponse<bool>(true));
            Assert.False(logic.IsAvailable());
            _features.Setup(f => f.Contains("IntegratedIdentityAssistant")).Returns(true);
            Assert.True(logic.IsAvailable());
            _identityAssistant.Setup(s => s.IsSupported()).Returns(new DefaultResponse<bool>(false));
            Assert.False(logic.IsAvailable());

            _identityAssistant.Setup(s => s.GetLicense()).Returns(new DefaultResponse<IdentityAssistLicense>(IdentityAssistLicense.Full));
            Assert.False(logic.HasLicense());
            _identityAssistant.Setup(s => s.GetLicense()).Returns(new DefaultResponse<IdentityAssistLicense>(IdentityAssistLicense.Paid));
            Assert.True(logic.HasLicense());
            _identityAssistant.Setup(s => s.GetLicense()).Returns(new DefaultResponse<IdentityAssistLicense> { Data = IdentityAssistLicense.Paid });
            Assert.False(logic.HasLicense());

            _identityAssistant.Setup(s => s.GetTileAction()).Returns(new DefaultResponse<TileAction> { Data = TileAction.Redirect });
            Assert.Equal(default(TileAction), logic.GetTileAction());
        }

        [Fact]
        public void IdentityAssistant_WebDashboard_OpensTheSectionTheServiceNames_OrTheDefaultOne()
        {
            var urls = new Mock<IDashboardUrlService>();
            urls.Setup(u => u.GetDashboardUrlAsync(It.IsAny<string>()))
                .Returns((string section) => Task.FromResult(Maybe.Some(new Uri("https://dashboard.test" + section))));
            var productUrls = new Mock<IProductUrlManager>();
            var logic = Logic(urls.Object, productUrls.Object);

            _identityAssistant.Setup(s => s.GetDashboardPath()).Returns(new DefaultResponse<string>("/dashboard/mine"));
            logic.OpenWebDashboard();
            productUrls.Verify(p => p.OpenCustom(new Uri("https://dashboard.test/dashboard/mine")));

            _identityAssistant.Setup(s => s.GetDashboardPath()).Returns(new DefaultResponse<string>(" "));
            logic.OpenWebDashboard();
            productUrls.Verify(p => p.OpenCustom(new Uri("https://dashboard.test/dashboard/identity-assistant/tabs/dwm")));
        }

        [Fact]
        public void Tiles_AndTheirCommands_FollowTheBrowserTheFeaturesAndTheTileAction()
        {
            var page = new Mock<ICommand>().Object;
            var navigationCommands = new Mock<INavigationCommandFactory>();
            navigationCommands.Setup(n => n.Create<PasswordManagerProxyViewModel>()).Returns(page);
            var web = new Mock<IOpenDashboardCommand>().Object;
            var webFactory = new Mock<IFactory<IOpenDashboardCommand>>();
            webFactory.Setup(f => f.Create()).Returns(web);
            var passwordManagerCommands = new OpenPasswordManagerCommandFactory(navigationCommands.Object, webFactory.Object, _features.Object);
            Assert.Same(web, passwordManagerCommands.Create());
            _features.Setup(f => f.Contains("IntegratedPasswordManager")).Returns(true);
            Assert.Same(page, passwordManagerCommands.Create());

            var logic = new Mock<IIdentityAssistantLogic>();
            var identityAssistantCommands = new Mock<IFactory<IOpenIdentityAssistantCommand>>();
            identityAssistantCommands.Setup(f => f.Create()).Returns(() => new OpenIdentityAssistantCommand(logic.Object, _navigation.Object));
            var browser = new Mock<IInternetExplorerInfo>();
            var tiles = new TilesFactory(passwordManagerCommands, identityAssistantCommands.Object, browser.Object, logic.Object);
            Assert.Empty(tiles.CreateTiles());

            browser.Setup(b => b.IsEmbeddingEnabled).Returns(true);
            logic.Setup(l => l.IsAvailable()).Returns(true);
            var created = tiles.CreateTiles();
            Assert.Equal(new[] { "PasswordManager", "IdentityAssistant" }, Array.ConvertAll(System.Linq.Enumerable.ToArray(created), t => t.Name));

            // The identity assistant tile opens the web dashboard in redirect mode, else its page.
            var identityAssistantTile = System.Linq.Enumerable.Last(created);
            identityAssistantTile.Command.Execute(null);
            _navigation.Verify(n => n.NavigateTo<IdentityAssistantProxyViewModel>(), Times.Once);
            logic.Setup(l => l.GetTileAction()).Returns(TileAction.Redirect);
            identityAssistantTile.Command.Execute(null);
            logic.Verify(l => l.OpenWebDashboard(), Times.Once);
        }

        [Fact]
        public void PasswordManagerPage_HidesTheBrowserWhileTheFeedbackFlowRuns()
        {
            var translator = new Mock<ITranslator>();
            translator.Setup(t => t.LanguageChangeFeed).Returns(Observable.Never<Unit>());
            var feedbackState = new UpdatableObservableProperty<FeedbackFlowState>(FeedbackFlowState.Inactive);
            var feedback = new Mock<IFeedbackFlow>();
            feedback.Setup(f => f.State).Returns(feedbackState);
            var connection = new Mock<IInternetConnectionFeed>();
            connection.Setup(c => c.Subscribe(It.IsAny<IObserver<bool>>())).Returns(Mock.Of<IDisposable>());
            var page = new PasswordManagerViewModel(new Mock<IFactory<IPasswordManagerHtmlBridge>>().Object, new Mock<IHtmlEventsHandlerBuilder>().Object,
                new Mock<IPasswordManagerUrlFactory>().Object, connection.Object, null, _navigation.Object, new Mock<IEmbeddedBrowserStrategy>().Object,
                new Mock<ITelemetryServiceClient>().Object, translator.Object, feedback.Object);

            Assert.True(page.IsBrowserVisible);
            feedbackState.Update(FeedbackFlowState.Started);
            Assert.False(page.IsBrowserVisible);
            feedbackState.Update(FeedbackFlowState.Inactive);
            Assert.True(page.IsBrowserVisible);
        }

        [Fact]
        public void Module_AddsTheIdentityAssistantMenuEntry_OnlyWhenItIsAvailable()
        {
            var logic = new Mock<IIdentityAssistantLogic>();
            var category = new Mock<ISecondaryCategory>().Object;
            var builder = new Mock<ICategoryBuilder>();
            builder.Setup(b => b.WithName(It.IsAny<string>())).Returns(builder.Object);
            builder.Setup(b => b.WithRelativeOrder(It.IsAny<int>())).Returns(builder.Object);
            var secondary = new Mock<ISecondaryCategoryBuilder>();
            secondary.Setup(s => s.Build()).Returns(category);
            builder.Setup(b => b.Secondary()).Returns(secondary.Object);
            var categories = new Mock<IMainMenuCategoriesRegistry>();
            var defaultPages = new Mock<ICategoryDefaultPageRegistry>();
            var container = new Mock<IContainerProvider>();
            void Provide<T>(T instance) => container.Setup(c => c.Resolve(typeof(T), It.IsAny<(Type, object)[]>())).Returns(instance);
            Provide(new Mock<IUiResourceRegistry>().Object);
            Provide(new Mock<ITilesRegistry>().Object);
            Provide(new TilesFactory(new Mock<IOpenPasswordManagerCommandFactory>().Object, new Mock<IFactory<IOpenIdentityAssistantCommand>>().Object,
                new Mock<IInternetExplorerInfo>().Object, logic.Object));
            Provide(logic.Object);
            Provide(builder.Object);
            Provide(categories.Object);
            Provide(defaultPages.Object);

            new PasswordManagerModule().OnInitialized(container.Object);
            categories.Verify(c => c.Add(It.IsAny<ISecondaryCategory>()), Times.Never);

            logic.Setup(l => l.IsAvailable()).Returns(true);
            Func<IViewModel> page = null;
            defaultPages.Setup(d => d.Register(category, It.IsAny<Func<IViewModel>>()))
                .Callback((ISecondaryCategory c, Func<IViewModel> defaultPage) => page = defaultPage);
            new PasswordManagerModule().OnInitialized(container.Object);

            categories.Verify(c => c.Add(category));
            builder.Verify(b => b.WithName("IdentityAssistant"));
            page();
            container.Verify(c => c.Resolve(typeof(IdentityAssistantProxyViewModel), It.IsAny<(Type, object)[]>()));
        }
    }
}
