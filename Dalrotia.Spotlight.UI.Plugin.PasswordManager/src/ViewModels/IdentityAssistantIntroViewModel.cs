/*
 * Drives the identity assistant introduction page: a carousel of two sub pages, a breadcrumb back
 * to privacy, a FAQ popup and the activation purchase flow. The sub page and popup view models
 * come from the navigation container. Activation runs the upsell flow while listening to the plans
 * page's Closing event, so a close that asks to open the identity assistant launches the web
 * dashboard. A completed purchase returns to the privacy tiles only if the identity assistant
 * proxy is still the current view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIocAttributes;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    [Export]
    [ExportEx(typeof(IIdentityAssistantActivator))]
    public sealed class IdentityAssistantIntroViewModel : PrivacyViewModelBase, IIdentityAssistantActivator
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantIntroViewModel>();
        private readonly INavigationService _navigationService;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IMessageBox _messageBox;
        private readonly IIdentityAssistantUrlFactory _urlFactory;
        private readonly IIdentityAssistantLogic _identityAssistantLogic;
        private readonly IIdentityAssistantNavigationContainer _navigationContainer;
        /// <summary>
        /// Index into SubPages. It starts at 0 and stays within 0..Count-1 because the navigation
        /// methods wrap around.
        /// </summary>
        private int _activeSubPageIndex;

        public IdentityAssistantIntroViewModel(ITelemetryServiceClient telemetryService, ITranslator translator,
            INavigationService navigationService, IUpsellFlow upsellFlow, IProduct product,
            IMessageBox messageBox, IIdentityAssistantUrlFactory urlFactory,
            IIdentityAssistantLogic identityAssistantLogic, IIdentityAssistantNavigationContainer navigationContainer)
            : base(telemetryService, translator, product)
        {
            _navigationService = navigationService;
            _upsellFlow = upsellFlow;
            _identityAssistantLogic = identityAssistantLogic;
            _navigationContainer = navigationContainer;
            // The lambda passes no argument, so activation from the button runs without additional
            // parameters.
            ActivateCommand = new AsyncCommand(() => ActivateAsync());
            GoBackCommand = new DelegateCommand(GoBack);
            ShowFaqCommand = new DelegateCommand(ShowFaq);
            GoToNextSubPageCommand = new DelegateCommand(GoToNextSubPage);
            GoToPreviousSubPageCommand = new DelegateCommand(GoToPreviousSubPage);
            GoToSubPageCommand = new DelegateCommand<ISubPage>(GoToSubPage);

            // Selection flags must agree with _activeSubPageIndex, which starts at 0, so the first
            // sub page begins selected.
            navigationContainer.WhatIsViewModel.IsSelected = true;
            SubPages = new ObservableCollection<ISubPage>
            {
                navigationContainer.WhatIsViewModel,
                navigationContainer.WhatMonitorsViewModel
            };

            InitBreadCrumbNavigation();
            _messageBox = messageBox;
            _urlFactory = urlFactory;
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public ISubPage ActiveSubPage => SubPages[_activeSubPageIndex];

        public ObservableCollection<ISubPage> SubPages { get; }

        public ICommand ShowFaqCommand { get; }

        public ICommand ActivateCommand { get; }

        public ICommand GoBackCommand { get; }

        public ICommand GoToNextSubPageCommand { get; }

        public ICommand GoToPreviousSubPageCommand { get; }

        public ICommand GoToSubPageCommand { get; }

        public async Task ActivateAsync(IReadOnlyDictionary<string, string> additionalParameters = null)
        {
            // The handler is attached only while the upsell flow runs, so closing the plans page
            // outside this flow does nothing here.
            _navigationContainer.PlansPageViewModel.Closing += OnPlansPageClosing;
            var result = await _upsellFlow.RunAsync(UrlSource.IdentityAssistant, null, additionalParameters);
            _navigationContainer.PlansPageViewModel.Closing -= OnPlansPageClosing;

            _logger.Debug("ActivateAsync result: {Result}", result);
            // Only a purchase made while the proxy view is still shown navigates back; if the user
            // has already left, the current view stays as it is.
            if (result == PurchaseFlowResult.Purchased &&
                _navigationService.CurrentViewKey == "IdentityAssistantProxy")
            {
                GoBack();
            }
        }

        private void ShowFaq()
        {
            var model = _navigationContainer.HtmlPopupViewModel;
            // Reuses the popup view model from the container and points it at the FAQ URL before
            // showing it.
            model.SetupUrl(_urlFactory.Create(new UrlParams
            {
                Type = UrlType.IdentityAssistantFaq
            }));
            _messageBox.Show(model);
        }

        private void OnPlansPageClosing(object sender, System.EventArgs e)
        {
            // Only a close whose info text asks to open the identity assistant triggers an action.
            // Any other close, or a close with arguments that are not CloseHtmlViewEventArgs, is
            // only logged.
            if (e is CloseHtmlViewEventArgs args && args.Info == "open identity assistant")
            {
                _logger.Debug("Open Identity Assistant web dashboard");
                _identityAssistantLogic.OpenWebDashboard();
                GoBack();
            }
            else
            {
                _logger.Debug("No action on purchase confirmation close");
            }
        }

        private void GoBack()
        {
            _navigationService.NavigateTo<PrivacyTilesViewModel>();
        }

        private void GoToNextSubPage()
        {
            // Wraps around: with two sub pages, index 1 becomes 2, which is not below Count, so it
            // resets to 0.
            var nextIndex = _activeSubPageIndex + 1;
            if (nextIndex >= SubPages.Count)
            {
                nextIndex = 0;
            }

            GoToSubPage(nextIndex);
        }

        private void GoToPreviousSubPage()
        {
            // Wraps the other way: from index 0, -1 becomes Count-1, which is 1 with two sub
            // pages.
            var previousIndex = _activeSubPageIndex - 1;
            if (previousIndex < 0)
            {
                previousIndex = SubPages.Count - 1;
            }

            GoToSubPage(previousIndex);
        }

        private void GoToSubPage(int index)
        {
            // The old page is deselected before the index moves, so the selected flag follows the
            // index; the ActiveSubPage notification then makes bindings re-read the page.
            SubPages[_activeSubPageIndex].IsSelected = false;
            _activeSubPageIndex = index;
            SubPages[_activeSubPageIndex].IsSelected = true;

            RaisePropertyChanged(nameof(ActiveSubPage));
        }

        private void GoToSubPage(ISubPage viewModel)
        {
            // A view model that is not in SubPages gives -1 and leaves the current page unchanged.
            var index = SubPages.IndexOf(viewModel);
            if (index < 0)
            {
                return;
            }

            GoToSubPage(index);
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The privacy crumb is clickable only when the main menu style is not
                    // ProductWithMainNav. The second crumb is the current page and never
                    // navigates.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.ProductWithMainNav,
                    LocId = "MainMenuPrivacy",
                    NavigationCommand = new DelegateCommand(GoBack)
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "PrivacyIdentityAssistantTileTitle"
                }
            };
        }
    }
}
