/*
 * Drives the intro page of the privacy profile flow. Its breadcrumbs are built once in the
 * constructor, while the privacy profile status is read again on every show to set the restart
 * banner. NextCommand moves within the profile pages by asking the injected
 * PrivacyProfileViewModel to activate the selector. BackCommand leaves the flow through the
 * navigation service for the privacy tiles page. The breadcrumb proxy and the first crumb's view
 * key both come from the injected parent, so they are null when that parent is null.
 */
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIocAttributes;
using System.Collections.Generic;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    /// <summary>
    /// Intro page: moves on to the selector or back to the privacy tiles, and shows a banner when a
    /// restart is pending.
    /// </summary>
    [ExportEx]
    public class PrivacyProfileIntroViewModel : PrivacyViewModelBase
    {
        private readonly IPrivacyProfileServiceClient privacyProfileService;
        private readonly ISystemRestartService systemRestartService;
        /// <summary>
        /// Owner of the profile pages; every use goes through null-conditional access, so a null
        /// parent makes NextCommand do nothing instead of throwing.
        /// </summary>
        private readonly PrivacyProfileViewModel privacyProfileViewModel;
        private readonly INavigationService navigationService;
        private bool _showRestartBanner;

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
        public object BreadCrumbProxyViewModel { get; private set; }

        public PrivacyProfileIntroViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPrivacyProfileServiceClient privacyProfileService,
            ISystemRestartService systemRestartService,
            PrivacyProfileViewModel privacyProfileViewModel,
            INavigationService navigationService,
            IProduct product) : base(telemetryService, translationManager, product)
        {
            this.privacyProfileService = privacyProfileService;
            this.systemRestartService = systemRestartService;
            this.privacyProfileViewModel = privacyProfileViewModel;
            this.navigationService = navigationService;

            // Breadcrumbs are fixed for this page, so they are built once here rather than on
            // every show.
            InitBreadCrumbNavigation();
        }

        private void InitBreadCrumbNavigation()
        {
            // Breadcrumb navigation is routed through the parent's own parent view model, not
            // through this page or the profile container.
            BreadCrumbProxyViewModel = privacyProfileViewModel?.ParentViewModel;

            // The last crumb stands for this page, so it has no view key and cannot be clicked.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // Matches the expert page: the first crumb is clickable only outside the Full
                    // main menu style.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Full,
                    LocId = "MainMenuPrivacy",
                    ViewKey = privacyProfileViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "PrivacyProfileIntroTitle"
                }
            };
        }

        public bool ShowRestartBanner
        {
            get { return _showRestartBanner; }
            // Change notification is raised on every set, even when the value does not change.
            set
            {
                _showRestartBanner = value;
                RaisePropertyChanged("ShowRestartBanner");
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return GetCommand(
                    "NextCommand",
                    () =>
                    {
                        // This stays inside the profile container, so the container's own page
                        // switching and hiding logic applies.
                        privacyProfileViewModel?.SetActivePage<PrivacyProfileSelectorViewModel>();
                    });
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return GetCommand(
                    "BackCommand",
                    () =>
                    {
                        // This bypasses the profile container and navigates straight to the tiles
                        // page, without activating another profile page.
                        navigationService.NavigateTo<PrivacyTilesViewModel>();
                    });
            }
        }
        
        public override void OnShowView(object previousViewModel)
        {
            // Empty arguments ask for the overall status. For example, a status that is
            // initialized but needs no restart hides the banner.
            var status = privacyProfileService.GetStatus(new PrivacyProfileStatusArgs());
            // Status is checked on every show; the banner is shown only once the profile is
            // initialized and a restart is still required.
            ShowRestartBanner = status.Initialized && status.RestartNeeded;
            // The banner flag is already updated when the base show logic runs.
            base.OnShowView(previousViewModel);
        }
    }
}
