/*
 * Hosts the antivirus scanner pages within the security section and switches between them. The
 * Show methods set the active page. Those tied to a session first store ScanSessionId on the page
 * view model so it is available when the page loads. The ordered _views list decides the slide
 * direction of each transition. Leaving the tool is suppressed while a scan-progress page is
 * active, or while a result page reports that a restart is required.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using ITranslator = Dalrotia.Spotlight.Common.Interface.ITranslator;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    [ExportEx]
    [ExportEx(typeof(IScannerProxyViewModel))]
    [Navigation(typeof(SecurityViewModel))]
    public class ScannerProxyViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>, IScannerProxyViewModel
    {
        private readonly IViewResolver _viewResolver;
        /// <summary>
        /// The order sets the animation direction. Names are stored trimmed, for example
        /// "ScannerIntroViewModel" becomes "ScannerIntro". The leading empty entry stands for any
        /// page not listed, at index 0.
        /// </summary>
        private readonly List<string> _views = new[]
        {
            string.Empty,
            nameof(ScannerIntroViewModel),
            nameof(SchedulerListViewModel),
            nameof(ActiveScansViewModel),
            nameof(ScannerProgressViewModel),
            nameof(ScannerDoneViewModel),
            nameof(ScannerDoneDetailsViewModel),
            nameof(SchedulerAddEditViewModel)
        }.Select(TrimName).ToList();

        public ScannerProxyViewModel(ITelemetryServiceClient telemetryService, ITranslator translator, IViewResolver viewResolver, IMainMenuModel mainMenuModel, IProduct product, ISecurityViewModel securityViewModel)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, securityViewModel)
        {
            _viewResolver = viewResolver;
        }

        public override Type DefaultViewModel => typeof(ScannerIntroViewModel);

        /// <summary>
        /// Uses an is test, which differs from the exact type comparison in IsCustomScanInProgress.
        /// </summary>
        public bool IsInProgressView => ActivePage is ScannerProgressViewModel;

        /// <summary>
        /// True only when the view resolved for this proxy's key is a UIElement that is currently
        /// visible.
        /// </summary>
        public bool IsActive => IsViewVisible(_viewResolver.GetViewKey(GetType()));

        /// <summary>
        /// The session id is assigned to the view model instance that is then activated, before
        /// SetActivePage.
        /// </summary>
        public void ShowScanProgress(string sessionId)
        {
            var viewModel = GetViewModel<ScannerProgressViewModel>();
            viewModel.ScanSessionId = sessionId;
            SetActivePage(viewModel);
        }

        public void ShowActiveScans()
        {
            SetActivePage<ActiveScansViewModel>();
        }

        public void ShowEditScan()
        {
            SetActivePage<SchedulerAddEditViewModel>();
        }

        public void ShowIntro()
        {
            SetActivePage<ScannerIntroViewModel>();
        }

        public void ShowManageScans()
        {
            SetActivePage<SchedulerListViewModel>();
        }

        public void ShowScanResults(String sessionId)
        {
            var viewModel = GetViewModel<ScannerDoneViewModel>();
            viewModel.ScanSessionId = sessionId;
            SetActivePage(viewModel);
        }

        public void ShowScanDetails(String sessionId)
        {
            GetViewModel<ScannerDoneDetailsViewModel>().ScanSessionId = sessionId;
            SetActivePage<ScannerDoneDetailsViewModel>();
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            var from = ToKnownViewName(ActivePage);
            var to = ToKnownViewName(newView);
            // An equal or higher index slides left, a lower one slides right. For example, Intro
            // (1) to Progress (4) goes left, and Done (5) to Intro (1) goes right. Unknown pages
            // count as index 0.
            direction = _views.IndexOf(from) <= _views.IndexOf(to) ? Direction.Left : Direction.Right;
            animation = AnimationType.Progression;
        }

        protected override void OnHidingLeaveTool()
        {
            // Returning early skips the base leave handling, so the tool stays put in these
            // states.
            if (IsCustomScanInProgress() ||
                IsRestartRequired<ScannerDoneViewModel>() ||
                IsRestartRequired<ScannerDoneDetailsViewModel>())
                return;
            base.OnHidingLeaveTool();
        }

        private bool IsCustomScanInProgress()
        {
            return ActivePage?.GetType() == typeof(ScannerProgressViewModel);
        }

        /// <summary>
        /// True only when the active page is exactly T and that T instance reports
        /// IsRestartRequired.
        /// </summary>
        private bool IsRestartRequired<T>() where T : ViewModel, IRestartAware
        {
            return ActivePage?.GetType() == typeof(T) &&
                   GetViewModel<T>().IsRestartRequired;
        }

        private bool IsViewVisible(string viewKey)
        {
            return _viewResolver.GetView(viewKey) is UIElement view && view.IsVisible;
        }

        private string ToKnownViewName(object view)
        {
            // A null view or an unlisted page type maps to the empty entry.
            var result = TrimName(view?.GetType().Name ?? string.Empty);
            return _views.Contains(result) ? result : string.Empty;
        }

        private static string TrimName(string name)
        {
            // Removes "ViewModel" first, then any remaining "View", so names with either suffix
            // map to the same key; a null name stays null.
            return name?.Replace(nameof(ViewModel), string.Empty).Replace("View", string.Empty);
        }
    }
}
