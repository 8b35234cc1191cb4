using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// Proxy of a tool that is opened from the tiles page of a parent area (security, privacy,
    /// performance). It opens on DefaultViewModel, and leaving the tool puts it back there, so the
    /// next visit starts at the beginning; a tool that must keep its page (a running scan) skips
    /// that in OnHidingLeaveTool.
    /// </summary>
    public abstract class IntegratedToolProxyViewModel<TParent> : ProxyViewModel, IToolTilesProxyViewModel
        where TParent : class, IToolTilesProxyViewModel
    {
        protected IntegratedToolProxyViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            TParent parentViewModel)
            : base(telemetryService, translator, viewResolver)
        {
            ParentViewModel = parentViewModel;
        }

        public abstract Type DefaultViewModel { get; }

        public TParent ParentViewModel { get; }

        /// <summary>
        /// The view key of the parent area's own start page (its tiles), where a breadcrumb back
        /// to the area leads.
        /// </summary>
        public string ParentDefaultViewKey => GetViewKey(ParentViewModel.DefaultViewModel);

        public void SetDefaultActive()
        {
            SetActivePage(GetViewKey(DefaultViewModel));
        }

        public override void OnStartHidingView(object newViewModel)
        {
            OnHidingLeaveTool();
            base.OnStartHidingView(newViewModel);
        }

        protected override void InitializeView()
        {
            if (ActivePage == null)
            {
                SetDefaultActive();
            }
        }

        /// <summary>
        /// Runs when the tool itself is hidden: its default page becomes active again.
        /// </summary>
        protected virtual void OnHidingLeaveTool()
        {
            SetDefaultActive();
        }
    }
}
