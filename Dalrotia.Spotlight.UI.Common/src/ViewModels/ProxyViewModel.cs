/*
 * Hosts one child page view model at a time and forwards the show, shown, hide and shutdown
 * lifecycle calls to it. A page switch starts in SetActivePage. A view key is resolved to a view
 * model, and the current page is asked to hide. The new page is activated only when the old page
 * raises HidingComplete. Activation shows the new page and resolves its view, falling back to the
 * view model itself. It then builds a panel animation from the subclass's GetAnimationProperties
 * and raises change notifications for ActivePage, ActivePageView and PanelAnimationInfo.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    [ExportEx]
    public abstract class ProxyViewModel : ViewModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProxyViewModel>(Dalrotia.Spotlight.Common.Utils.Logging.Component.UI);
        private IViewModelEvents _activePage;
        private readonly IViewResolver _viewResolver;

        public string Name { get; set; } = "Proxy";

        protected ProxyViewModel(
            ITelemetryServiceClient telemetryService, 
            ITranslator translator,
            IViewResolver viewResolver)
            : base(telemetryService, translator, null)
        {
            _viewResolver = viewResolver;
        }

        public IViewModelEvents ActivePage
        {
            get => _activePage;
            private set
            {
                _logger.Debug("Setting ActivePage to {ActivePage}", value?.GetType().Name);
                _activePage = value;
            }
        }

        public object ActivePageView { get; private set; }
        
        public PanelAnimationInfo PanelAnimationInfo { get; set; }

        protected abstract void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation);
        protected abstract void InitializeView();


        /// <summary>
        /// The proxy's own hiding waits until the active page reports HidingComplete, so the child
        /// finishes hiding before the base hiding runs; with no active page the base runs at once.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            if (ActivePage != null)
            {
                // The handler is declared as null first so the lambda can name itself to
                // unsubscribe, which makes it run at most once.
                HidingCompleteHandler handler = null;
                handler = (n, o) =>
                {
                    o.HidingComplete -= handler;
                    base.OnStartHidingView(newViewModel);
                };
                ActivePage.HidingComplete += handler;
                ActivePage.OnStartHidingView(newViewModel);
            }
            else
            {
                base.OnStartHidingView(newViewModel);
            }
        }
        
        /// <summary>
        /// With an active page, shutdown goes to that page and HidingViewComplete runs when the
        /// page reports HidingComplete; base.OnShutdown runs only when no page is active.
        /// </summary>
        public override void OnShutdown()
        { 
            // Captured in a local so the handler unsubscribes from the same page even if
            // ActivePage changes before the event fires.
            var vm = ActivePage;
            if (vm != null)
            {
                HidingCompleteHandler handler = null;
                handler = (n, o) =>
                {
                    vm.HidingComplete -= handler;
                    HidingViewComplete(n);
                };
                vm.HidingComplete += handler;
                vm.OnShutdown();
            }
            else
            {
               base.OnShutdown();
            }
        }

        /// <summary>
        /// InitializeView runs after the child has been told to show, so a subclass can pick or
        /// switch pages here.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            ActivePage?.OnShowView(previousViewModel);
            InitializeView();
        }

        public override void OnViewIsShown()
        {
            ActivePage?.OnViewIsShown();
        }

        public void SetActivePage<T>() where T : IViewModel
        {
            SetActivePage(_viewResolver.GetViewKey<T>());
        }

        /// <summary>
        /// A page is resolved only when nothing is active or the key's view type differs from the
        /// current view's type, so asking for the current page again does nothing. Any exception
        /// from resolving or switching is logged and swallowed, and the current page stays.
        /// </summary>
        public void SetActivePage(string viewKey)
        {
            try
            {
                _logger.Verbose("Setting active page to {ViewKey}", viewKey);
                
                if (ActivePage == null || _viewResolver.GetViewType(viewKey) != ActivePageView?.GetType()) 
                {
                    var newPage = _viewResolver.GetViewModelByView(viewKey);
                    SetActivePage(newPage);
                }
            } 
            catch (Exception ex)
            {
                _logger.Error(ex, "Error setting active page to {ViewKey} : {Message}", viewKey, ex.Message);
            }
        }

        protected string GetViewKey<T>() => _viewResolver.GetViewKey<T>();

        protected string GetViewKey(Type type) => _viewResolver.GetViewKey(type);
        
        /// <summary>
        /// Asking for the page that is already active is ignored. Otherwise the old page must
        /// finish hiding first: OnHideOldPage is subscribed to it, and Activate removes that
        /// subscription again.
        /// </summary>
        protected virtual void SetActivePage(IViewModelEvents newPage)
        {
            if (ActivePage == newPage)
            {
                return;
            }

            if(ActivePage != null)
            {
                ActivePage.HidingComplete += OnHideOldPage;
                ActivePage.OnStartHidingView(newPage);
            }
            else
            {
                Activate(newPage);
            }
        }
        
        /// <summary>
        /// ActivePageView must be set before this is called. The first entry whose names both match
        /// by suffix wins. If nothing matches, the result is Up.
        /// </summary>
        protected Direction GetDirection<T>(object newView, List<DirectionItem<T>> directionMap)
        {
            // Both names lose a trailing "ViewModel" before matching, e.g. "SettingsViewModel"
            // becomes "Settings", which an entry named "Settings" matches as a suffix.
            var actualName = EnsureViewName(ActivePageView.GetType().Name);
            var newName = EnsureViewName(newView.GetType().Name);

            foreach (var el in directionMap)
            {
                if (actualName.EndsWith(el.ActiveViewName) && newName.EndsWith(el.NewViewName))
                {
                    return el.Direction;
                }
            }

            return Direction.Up;
        }

        private string EnsureViewName(string name)
        {
            // The 9 removed characters are the length of "ViewModel"; "AboutViewModel" gives
            // "About", and names without that suffix are returned unchanged.
            return !name.EndsWith("ViewModel") ? name : name.Substring(0, name.Length - 9);
        }

        private void OnHideOldPage(IViewModelEvents newViewModel, IViewModelEvents oldViewModel)
        {
            Activate(newViewModel);
        }
        
        /// <summary>
        /// The order matters. The handler is removed while ActivePage still points at the old page,
        /// and the new page's OnShowView receives that old page. UpdateView runs before ActivePage
        /// changes, so SetAnimation still sees an outgoing page. OnViewIsShown comes last, after
        /// every notification.
        /// </summary>
        private void Activate(IViewModelEvents newViewModel)
        {
            if(ActivePage != null)
            {
                ActivePage.HidingComplete -= OnHideOldPage;
            }

            newViewModel.OnShowView(ActivePage);

            UpdateView(newViewModel);
            ActivePage = newViewModel;
            RaisePropertyChanged(nameof(ActivePage));
            newViewModel.OnViewIsShown();
        }
        
        private void UpdateView(IViewModelEvents newViewModel)
        {
            string viewKey = _viewResolver.GetViewKey(newViewModel.GetType());
            // When the resolver returns no view for the key, the view model object itself becomes
            // the displayed view.
            object view = _viewResolver.GetView(viewKey) ?? newViewModel;
            SetAnimation(view);
            
            _logger.Verbose("<{Name}> Switching to page {ViewKey}", Name, viewKey);

            ActivePageView = view;
            RaisePropertyChanged(nameof(ActivePageView));
        }

        private void SetAnimation(object newView)
        {
            // An animation is built only when there is an outgoing page; the first page gets null,
            // so it appears without a transition. Duration and easing amplitude are fixed.
            if (ActivePage != null && newView != null)
            {
                _logger.Verbose("<{Name}> Preparing animation", Name);
                GetAnimationProperties(newView, out var direction, out var animation);
                PanelAnimationInfo = new PanelAnimationInfo
                {
                    AnimationType = animation,
                    Duration = 0.5,
                    EasingAmplitude = 0,
                    TransitionDirection = direction,
                };
            }
            else
            {
                PanelAnimationInfo = null;
            }

            RaisePropertyChanged(nameof(PanelAnimationInfo));
        }

        /// <summary>
        /// The names come from ToString on T; for an enum they are the member names, which
        /// GetDirection matches as suffixes.
        /// </summary>
        protected class DirectionItem<T>
        {
            public string ActiveViewName { get; set; }
            public string NewViewName { get; set; }
            public Direction Direction { get; set; }
            
            public DirectionItem(T activePage, T newPage, Direction direction)
            {
                ActiveViewName = activePage.ToString();
                NewViewName = newPage.ToString();
                Direction = direction;
            }
        }
        
    }
}
