/*
 * Hosts the pages of the antivirus installation flow inside the security view and switches between
 * them. Each Show method fetches the page view model through the base class and makes it the
 * active page; InstallWorkflow picks which one to call. On every switch, the order of trimmed page
 * names in _installAvViews decides the slide direction: moving to a later page slides in from the
 * right and moving back slides in from the left. While the progress page is active, the base
 * hiding behavior is suppressed.
 */
using System;
using System.Linq;

using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using DynamicData;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    [ExportEx]
    [ExportEx(typeof(IInstallProxyViewModel))]
    [Navigation(typeof(SecurityViewModel))]

    
    public class InstallProxyViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>, IInstallProxyViewModel
    {
        /// <summary>
        /// Ordered page names with "ViewModel" or "View" removed, for example
        /// "InstallProgressViewModel" becoming "InstallProgress". The empty string comes first, so
        /// any unknown or null page counts as position 0.
        /// </summary>
        private readonly string[] _installAvViews = new[]
                                                    {
                                                        string.Empty,
                                                        nameof(InstallIntroViewModel),
                                                        nameof(InstallProgressViewModel),
                                                        nameof(InstallDoneViewModel),
                                                        nameof(InstallRestartRequiredViewModel),
                                                        nameof(InstallErrorViewModel),
                                                        nameof(InstallNoInternetViewModel)
                                                    }
                                                    .Select(TrimViewName)
                                                    .ToArray();

        public InstallProxyViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            ISecurityViewModel parentViewModel)
            : base(telemetryService, translationManager, viewResolver, mainMenuModel, product, parentViewModel)
        { }

        /// <summary>
        /// The intro page is the default, matching the NotStarted state of the workflow.
        /// </summary>
        public override Type DefaultViewModel => typeof(InstallIntroViewModel);

        public void ShowIntroView()
        {
            var viewModel = GetViewModel<InstallIntroViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowProgressView()
        {
            var viewModel = GetViewModel<InstallProgressViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowDoneView()
        {
            var viewModel = GetViewModel<InstallDoneViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowErrorView()
        {
            var viewModel = GetViewModel<InstallErrorViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowRestartRequiredView()
        {
            var viewModel = GetViewModel<InstallRestartRequiredViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowNoInternetConnectionView()
        {
            var viewModel = GetViewModel<InstallNoInternetViewModel>();

            SetActivePage(viewModel);
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // Both the current and the incoming page are reduced to trimmed names, and any page
            // not in the list becomes the empty string.
            var current = ToKnownViewName(ActivePage);
            var future = ToKnownViewName(newView);

            // Positions in the list give the direction. Example: going from InstallError (5) back
            // to InstallIntro (1) gives 5 > 1, so the page slides in from the left.
            var currentOrder = _installAvViews.IndexOf(current);
            var futureOrder = _installAvViews.IndexOf(future);

            // Equal positions also slide from the right, as when the same page is shown again or
            // both pages are unknown (0 and 0).
            if (currentOrder <= futureOrder)
            {
                direction = Direction.FromRight;
                animation = AnimationType.Slide;
            }
            else
            {
                direction = Direction.FromLeft;
                animation = AnimationType.Slide;
            }
        }

        protected override void OnHidingLeaveTool()
        {
            // Leaving the tool while installation is running would otherwise run the base hiding
            // behavior, so it is skipped only for the progress page.
            if (ActivePage is InstallProgressViewModel)
            {
                // ignore hiding arrangement action for install progress
                return;
            }

            base.OnHidingLeaveTool();
        }

        private string ToKnownViewName(object view)
        {
            // A null view gives the empty string, which maps to position 0 in _installAvViews.
            var name = TrimViewName(view?.GetType().Name ?? string.Empty);

            return _installAvViews.Contains(name)
                       ? name
                       : string.Empty;
        }

        /// <summary>
        /// "ViewModel" is removed before "View"; in the other order "ViewModel" would leave "Model"
        /// behind. A null name stays null.
        /// </summary>
        private static string TrimViewName(string name) =>
            name?.Replace("ViewModel", string.Empty)
                .Replace("View", string.Empty);
    }
}
