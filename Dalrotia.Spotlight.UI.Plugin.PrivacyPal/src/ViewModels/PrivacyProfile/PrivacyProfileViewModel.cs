/*
 * Hosts the privacy profile pages as a proxy over the shared privacy view model. Each time it is
 * shown, unless the expert page is active, it subscribes to the profile service's CheckFinished
 * event, starts a check, stores the returned privacy level and marks either the selector or the
 * status page busy. A Success or NoExistence response ends the check immediately; for any other
 * response, the CheckFinished event ends it. The stored level chooses the default page: intro
 * while the level is Undefined, status after that. Slide directions between pages come from a
 * fixed table, and leaving the tool on hide can be blocked by busy pages or for one hide by
 * clearing LeaveOnHiding.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    [ExportEx]
    [Navigation(typeof(PrivacyViewModel))]
    public class PrivacyProfileViewModel : IntegratedToolProxyViewModel<IPrivacyViewModel>
    {
        /// <summary>
        /// Page keys used by the direction table below.
        /// </summary>
        private enum Page
        {
            Intro,
            Selector,
            Status,
            Simple,
            Expert,
            Reapply,
        }

        /// <summary>
        /// Each entry gives the animation direction for a pair of pages. For example, the Simple
        /// and Expert pair is RIGHT and the reversed pair is LEFT, Status and Reapply is LEFT and
        /// its reverse is RIGHT, and the other listed pairs use NONE.
        /// </summary>
        private readonly List<ProxyViewModel.DirectionItem<Page>> _directionMap = new List<DirectionItem<Page>>()
        {
            new DirectionItem<Page>( Page.Simple, Page.Status, Direction.NONE ),
            new DirectionItem<Page>( Page.Simple, Page.Selector, Direction.NONE ),
            new DirectionItem<Page>( Page.Expert, Page.Status, Direction.NONE ),
            new DirectionItem<Page>( Page.Expert, Page.Selector, Direction.NONE ),
            new DirectionItem<Page>( Page.Simple, Page.Expert, Direction.RIGHT ),
            new DirectionItem<Page>( Page.Expert, Page.Simple, Direction.LEFT ),
            new DirectionItem<Page>( Page.Status, Page.Intro, Direction.NONE ),
            new DirectionItem<Page>( Page.Selector, Page.Status, Direction.NONE ),
            new DirectionItem<Page>( Page.Selector, Page.Intro, Direction.NONE ),
            new DirectionItem<Page>( Page.Status, Page.Reapply, Direction.LEFT ),
            new DirectionItem<Page>( Page.Reapply, Page.Status, Direction.RIGHT )
        };

        /// <summary>
        /// When false, the next hide does not leave the tool and the flag resets to true, so
        /// clearing it suppresses only one hide.
        /// </summary>
        public bool LeaveOnHiding { get; set; } = true;

        public PrivacyProfileViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver,
            IPrivacyProfileServiceClient privacyProfileService, IMainMenuModel mainMenuModel, IProduct product, IPrivacyViewModel privacyViewModel) :
            base(telemetryService, translationManager, viewResolver, mainMenuModel, product, privacyViewModel)
        {
            _privacyProfileService = privacyProfileService;
        }

        public override Type DefaultViewModel
        {
            get
            {
                // Undefined is also the initial value, so before any check has returned a level,
                // the intro page is the default.
                return _currentLevel == PrivacyLevel.Undefined
                    ? typeof(PrivacyProfileIntroViewModel)
                    : typeof(PrivacyProfileStatusViewModel);
            }
        }

        public override void OnShowView(object previousViewModel)
        {
            // No check is started while the expert page is active, so showing the tool again on
            // that page does not restart a check.
            if( ActivePage is PrivacyProfileExpertViewModel == false )
            {
                // The handler is attached before Check is called so a completion raised during or
                // after the call is not missed; FinishCheck detaches it again.
                _privacyProfileService.CheckFinished += OnCheckFinished;
                var result = _privacyProfileService.Check( new PrivacyProfileCheckArgs
                {
                    SynchMode = false,
                    SessionId = Process.GetCurrentProcess().SessionId
                } );
                // The level is stored before SetBusyState, which uses it to choose the page to
                // mark busy.
                _currentLevel = result.Level;
                SetBusyState( true );
                // Success or NoExistence finishes at once; any other response leaves the page busy
                // until CheckFinished fires.
                if( result.Response == EResponse.Success ||
                    result.Response == EResponse.NoExistence )
                {
                    FinishCheck();
                }
            }
            
            // Only a showing with no active page picks the default page; later showings keep the
            // current page.
            if( ActivePage == null )
            {
                SetDefaultActive();
            }

            base.OnShowView( previousViewModel );
        }

        protected override void GetAnimationProperties( object newView, out Direction direction, out AnimationType animation )
        {
            // The direction is looked up in the table, and the animation type is always ORDERED.
            direction = GetDirection( newView, _directionMap );
            animation = AnimationType.ORDERED;
        }

        protected override void InitializeView() {}

        protected override void OnHidingLeaveTool()
        {
            // While the selector or status page is busy, hiding never leaves the tool, and
            // LeaveOnHiding stays unchanged.
            if( ViewModel.GetViewModel<PrivacyProfileSelectorViewModel>().IsBusy ||
                ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy )
            {
                return;
            }
            
            if( LeaveOnHiding == false )
            {
                LeaveOnHiding = true;
                return;
            }

            base.OnHidingLeaveTool();
        }

        private void OnCheckFinished(object sender, PrivacyProfileCheckDoneArgs args)
        {
            FinishCheck();
        }

        private void FinishCheck()
        {
            // Detaching here limits the subscription added in OnShowView to a single check.
            _privacyProfileService.CheckFinished -= OnCheckFinished;
            // CheckFinished may arrive on another thread, so clearing the busy state goes through
            // the UI dispatcher.
            UiThreadDispatcher.Invoke(()=>
            {
                SetBusyState( false );
            } );
        }

        private void SetBusyState(bool busy)
        {
            // The stored level chooses the page: Undefined means the selector page, and any other
            // level means the status page.
            if( _currentLevel == PrivacyLevel.Undefined )
            {
                ViewModel.GetViewModel<PrivacyProfileSelectorViewModel>().IsBusy = busy;
            }
            else
            {
                ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = busy;
            }
        }

        private readonly IPrivacyProfileServiceClient _privacyProfileService;
        /// <summary>
        /// Starts as Undefined, so the intro page is the default until a check returns a level.
        /// </summary>
        private PrivacyLevel _currentLevel = PrivacyLevel.Undefined;
    }
}
