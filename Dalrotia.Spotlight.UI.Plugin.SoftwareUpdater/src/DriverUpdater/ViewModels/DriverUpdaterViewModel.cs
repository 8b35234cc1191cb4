/*
 * Hosts the driver updater pages inside the performance area and is the coordinator that the page
 * view models call to move between pages. Each Show method fetches the target page's view model
 * with GetViewModel, hands it its data, then queues the page switch on the UI thread. This lets
 * callers on background task continuations use it. A direction map sets the wipe direction of each
 * transition. When no page is active, the intro page is shown, and leaving the tool is blocked
 * while the scan progress page is active.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;
using static Dalrotia.Spotlight.Core.Ui.Animations.Direction;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [NavigationAttribute(typeof(PerformanceViewModel))]
    [ExportEx(typeof(IDriverUpdaterProxyViewModel))]
    [ExportEx]
    public class DriverUpdaterViewModel : IntegratedToolProxyViewModel<IPerformanceViewModel>
        , IDriverUpdaterProxyViewModel
    {
        /// <summary>
        /// Keys for the transition map below.
        /// </summary>
        private enum Page
        {
            DriverUpdaterIntro,
            DriverUpdaterScanProgress,
            DriverUpdaterScanResult,
            DriverUpdaterUpdateProgress,
            DriverUpdaterUpdateDone,
            DriverUpdaterUpdateError
        }

        /// <summary>
        /// Each entry gives a source page, a target page and the wipe direction.
        /// GetAnimationProperties looks them up through GetDirection.
        /// </summary>
        private readonly List<ProxyViewModel.DirectionItem<Page>> _directionMap = new List<DirectionItem<Page>>
        {
            new DirectionItem<Page>(Page.DriverUpdaterIntro, Page.DriverUpdaterScanProgress, Left),
            new DirectionItem<Page>(Page.DriverUpdaterScanProgress, Page.DriverUpdaterIntro, Right),
            new DirectionItem<Page>(Page.DriverUpdaterScanProgress, Page.DriverUpdaterUpdateDone, Left),
            new DirectionItem<Page>(Page.DriverUpdaterUpdateDone, Page.DriverUpdaterScanResult, Left),
            new DirectionItem<Page>(Page.DriverUpdaterScanResult, Page.DriverUpdaterUpdateProgress, Right),
            new DirectionItem<Page>(Page.DriverUpdaterUpdateProgress, Page.DriverUpdaterScanResult, Left),
            new DirectionItem<Page>(Page.DriverUpdaterUpdateProgress, Page.DriverUpdaterUpdateDone, Left),
            new DirectionItem<Page>(Page.DriverUpdaterUpdateProgress, Page.DriverUpdaterUpdateError, Left),
            new DirectionItem<Page>(Page.DriverUpdaterUpdateError, Page.DriverUpdaterScanResult, Left),
            new DirectionItem<Page>(Page.DriverUpdaterUpdateError, Page.DriverUpdaterUpdateProgress, Right)
        };

        public DriverUpdaterViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            IPerformanceViewModel performanceViewModel)
            : base(telemetryService, (ITranslator)translationManager, viewResolver, mainMenuModel, product, performanceViewModel)
        { }

        public override Type DefaultViewModel => typeof(DriverUpdaterIntroViewModel);

        public void ShowIntroView() => SetActivePage<DriverUpdaterIntroViewModel>();
        public void ShowScanProgressView() => SetActivePage<DriverUpdaterScanProgressViewModel>();
        /// <summary>
        /// Fills the result page without navigating to it.
        /// </summary>
        public void InitializeResultView(List<Product> scanResult)
        {
            var driverUpdaterScanResultViewModel = GetViewModel<DriverUpdaterScanResultViewModel>();
            driverUpdaterScanResultViewModel.DriverResults = scanResult;
        }

        /// <summary>
        /// Applies each batch to the result page in order; an empty list changes nothing.
        /// </summary>
        public void UpdateResultView(List<DriverUpdateResult> updateResults)
        {
            var driverUpdaterScanResultViewModel = GetViewModel<DriverUpdaterScanResultViewModel>();
            foreach (var result in updateResults)
            {
                driverUpdaterScanResultViewModel.UpdateDriverElement(result);
            }
        }

        public void ShowResultView(bool showAllDrivers)
        {
            // The flag is set right away, before the queued switch runs, so the page already has
            // it when it becomes active.
            GetViewModel<DriverUpdaterScanResultViewModel>().AreAllDriversShown = showAllDrivers;
            UiThreadDispatcher.BeginInvoke(() => SetActivePage<DriverUpdaterScanResultViewModel>());
        }

        public void ShowScanResultView(List<Product> scanResult)
        {
            var driverUpdaterScanResultViewModel = GetViewModel<DriverUpdaterScanResultViewModel>();
            driverUpdaterScanResultViewModel.DriverResults = scanResult;

            // When nothing is outdated, the result page is skipped and the done page is shown with
            // an empty result list and a count of 0.
            if (driverUpdaterScanResultViewModel.OutdatedCount == 0)
            {
                var driverUpdaterUpdateDoneViewModel = GetViewModel<DriverUpdaterUpdateDoneViewModel>();
                driverUpdaterUpdateDoneViewModel.DriverUpdateResult = new List<DriverUpdateResult>();
                driverUpdaterUpdateDoneViewModel.OutdatedDriverCountBeforeUpdate = 0;
                UiThreadDispatcher.BeginInvoke(() => SetActivePage<DriverUpdaterUpdateDoneViewModel>());
            }
            else
            {
                UiThreadDispatcher.BeginInvoke(() => SetActivePage<DriverUpdaterScanResultViewModel>());
            }
        }

        public void ShowUpdateProgressView(List<DriverListElement> requestedDriverUpdates, int outdatedDriverCountBeforeUpdate)
        {
            var driverUpdaterUpdateProgressViewModel = GetViewModel<DriverUpdaterUpdateProgressViewModel>();
            // Set before the switch is queued; this setter also recalculates the progress duration
            // from the list size.
            driverUpdaterUpdateProgressViewModel.RequestedDriverUpdates = requestedDriverUpdates;
            driverUpdaterUpdateProgressViewModel.OutdatedDriverCountBeforeUpdate = outdatedDriverCountBeforeUpdate;
            UiThreadDispatcher.BeginInvoke(() => SetActivePage<DriverUpdaterUpdateProgressViewModel>());
        }

        public void ShowUpdateDoneView(List<DriverUpdateResult> updateResult, int outdatedDriverCountBeforeUpdate)
        {
            var driverUpdaterUpdateDoneViewModel = GetViewModel<DriverUpdaterUpdateDoneViewModel>();
            driverUpdaterUpdateDoneViewModel.DriverUpdateResult = updateResult;
            driverUpdaterUpdateDoneViewModel.OutdatedDriverCountBeforeUpdate = outdatedDriverCountBeforeUpdate;
            UiThreadDispatcher.BeginInvoke(() => SetActivePage<DriverUpdaterUpdateDoneViewModel>());
        }

        public void ShowUpdateErrorView(
            List<DriverUpdateResult> updateResult,
            List<DriverListElement> requestedDriverUpdates,
            int outdatedDriverCountBeforeUpdate)
        {
            // Same pattern as the other Show methods: all three values are handed over before the
            // page is activated.
            var driverUpdaterUpdateErrorViewModel = GetViewModel<DriverUpdaterUpdateErrorViewModel>();
            driverUpdaterUpdateErrorViewModel.DriverUpdateResult = updateResult;
            driverUpdaterUpdateErrorViewModel.RequestedDriverUpdates = requestedDriverUpdates;
            driverUpdaterUpdateErrorViewModel.OutdatedDriverCountBeforeUpdate = outdatedDriverCountBeforeUpdate;
            UiThreadDispatcher.BeginInvoke(() => SetActivePage<DriverUpdaterUpdateErrorViewModel>());
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // The animation type is always a wipe; only the direction depends on the transition.
            direction = GetDirection(newView, _directionMap);
            animation = AnimationType.Wipe;
        }

        protected override void InitializeView()
        {
            // An existing page is kept when the view is initialized again; the intro appears only
            // when nothing is active yet.
            if (ActivePage == null)
            {
                ShowIntroView();
            }
        }

        protected override void OnHidingLeaveTool()
        {
            // Do not leave driver updater during scan workflow
            if (ActivePage?.GetType() == typeof(DriverUpdaterScanProgressViewModel))
            {
                return;
            }

            base.OnHidingLeaveTool();
        }
    }
}
