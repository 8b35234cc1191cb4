/*
 * Drives page switches for the UI. NavigateTo reads the target type's NavigationAttribute and
 * activates the view through the view presenter or the window presenter, chosen by scope. It then
 * passes the resolved category to the presenter and records the current view key. The class keeps
 * mutable state across calls: the current key, a lazily cached dashboard key and one registered
 * back action. NavigateBack runs and clears that action, or brings up the main page when none is
 * registered.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Dalrotia.Functional;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    [ExportEx(typeof(INavigationService))]
    internal sealed class NavigationService : INavigationService
    {
        private readonly IViewPresenter _viewPresenter;
        private readonly IViewResolver _viewResolver;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IMainNavigation _productNavigation;

        private string _currentViewKey;
        /// <summary>
        /// Filled on first use by GetBaseDashboardViewKey and reused for the lifetime of this
        /// instance.
        /// </summary>
        private string _baseDashboardKey;
        /// <summary>
        /// Holds at most one back action; each RegisterNavigateBack call replaces the previous one.
        /// </summary>
        private Maybe<Action> _navigateBack;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NavigationService>(Component.UI);

        public NavigationService
        (
            IViewPresenter viewPresenter,
            IViewResolver viewResolver,
            IWindowPresenter windowPresenter,
            IMainNavigation productNavigation
        )
        {
            _viewPresenter = viewPresenter;
            _viewResolver = viewResolver;
            _windowPresenter = windowPresenter;
            _productNavigation = productNavigation;
        }

        /// <summary>
        /// While the plans popup is open, this fixed key is reported and the stored key is ignored.
        /// </summary>
        public string CurrentViewKey => _windowPresenter.IsPlansPopupOpen
            ? "WebContentOverlay"
            : _currentViewKey;

        /// <summary>
        /// A type without the attribute is treated as Main scope and sets no category. The view key
        /// is updated in every case, and Global scope returns null.
        /// </summary>
        public T NavigateTo<T>() where T : class, IViewModel
        {
            var attribute = GetNavigationAttribute(typeof(T));
            var page = ActivateView<T>(attribute);

            if (attribute != null)
            {
                var category = GetCategory(attribute);
                category.MatchSome(_viewPresenter.SetCategory);
            }

            UpdateCurrentViewKey(_viewResolver.GetViewKey(typeof(T)));

            return page;
        }

        /// <summary>
        /// The instance passed in is not used for activation; the presenter activates its own view
        /// for T, and the caller's object is handed back unchanged.
        /// </summary>
        public T NavigateTo<T>(T page) where T : class, IViewModel
        {
            NavigateTo<T>();

            return page;
        }

        public T NavigateTo<T>(IAnimation animation) where T : class, IViewModel
        {
            var attribute = GetNavigationAttribute(typeof(T));
            var page = ActivateView<T>(attribute, animation);

            if (attribute != null)
            {
                Maybe<Category> category = GetCategory(attribute);
                category.MatchSome(_viewPresenter.SetCategory);
            }

            UpdateCurrentViewKey(_viewResolver.GetViewKey(typeof(T)));

            return page;
        }

        public T NavigateTo<T>(T page, IAnimation animation) where T : class, IViewModel
        {
            NavigateTo<T>(animation);

            return page;
        }

        /// <summary>
        /// A registered action runs once and is cleared, so a second call with nothing newly
        /// registered falls back to the main page.
        /// </summary>
        public void NavigateBack()
        {
            _navigateBack.Match(
                some =>
                {
                    some();
                    _navigateBack = Maybe.None;
                },
                NavigateToMainPage);
        }

        private T ActivateView<T>(NavigationAttribute attribute, IAnimation animation = null)
            where T : class, IViewModel
        {
            // A null attribute defaults to Main, so Local scope below always comes with a non-null
            // attribute.
            var scope = attribute?.Scope ?? NavigationScope.Main;

            switch (scope)
            {
                case NavigationScope.Main:
                    return _viewPresenter.SetActiveView<T>(animation);

                case NavigationScope.Local:
                    return _viewPresenter.SetActiveView<T>(attribute.ParentPageType, animation);

                case NavigationScope.Global:
                    _windowPresenter.ActivatePage<T>(animation);
                    // The window presenter returns nothing here, so callers of NavigateTo get null
                    // for Global pages.
                    return null;

                default:
                    throw new InvalidOperationException($"Unsupported scope value: {scope}");
            }
        }

        /// <summary>
        /// Runs SetDashboardCategory first, then activates the view for DashboardViewKey, and
        /// records the category-derived key rather than DashboardViewKey itself.
        /// </summary>
        public void NavigateToDashboard()
        {
            SetDashboardCategory();
            _viewPresenter.SetActiveView(_productNavigation.DashboardViewKey);
            UpdateCurrentViewKey(GetBaseDashboardViewKey());
        }

        /// <summary>
        /// Does the same category and key update as NavigateToDashboard, without the second
        /// activation by DashboardViewKey.
        /// </summary>
        public void SetDashboardAsCurrentView()
        {
            SetDashboardCategory();
            UpdateCurrentViewKey(GetBaseDashboardViewKey());
        }

        /// <summary>
        /// Brings the main page forward, activates the view for the base dashboard key, then uses
        /// the runtime type of that result to find and apply its category.
        /// </summary>
        private void SetDashboardCategory()
        {
            NavigateToMainPage();
            Type dashboardType = _viewPresenter.SetActiveView(GetBaseDashboardViewKey()).GetType();
            Maybe<Category> category = GetCategory(dashboardType);
            category.MatchSome(_viewPresenter.SetCategory);
        }

        public void NavigateToMainPage()
        {
            _windowPresenter.ActivateMainPage();
        }

        /// <summary>
        /// Disposing the handle clears the slot only if it still holds this same delegate. A later
        /// registration therefore survives disposal of an earlier handle.
        /// </summary>
        public IDisposable RegisterNavigateBack(Action navigateBack)
        {
            _navigateBack = navigateBack;

            return Disposable.Create(() =>
            {
                if (_navigateBack.ValueOrDefault() == navigateBack)
                {
                    _navigateBack = Maybe.None;
                }
            });
        }

        public bool IsNavigateBackRegistered()
        {
            return _navigateBack.HasValue();
        }

        public void UpdateCurrentViewKey(string viewKey)
        {
            _currentViewKey = viewKey;
        }

        /// <summary>
        /// An explicit category wins; otherwise the lookup walks up through parent page types.
        /// Example: A has no category and parent P; P is tagged with SmartScan; the result is
        /// SmartScan. The walk ends with None at a type with no attribute or a null parent.
        /// </summary>
        private Maybe<Category> GetCategory(NavigationAttribute attribute)
        {
            return attribute.Category.Match(
                x => x,
                () => GetCategory(attribute.ParentPageType)
            );
        }

        private Maybe<Category> GetCategory(Type type)
        {
            NavigationAttribute attribute = GetNavigationAttribute(type);
            if (attribute == null)
            {
                return Maybe.None;
            }

            return GetCategory(attribute);
        }

        /// <summary>
        /// Computed once and cached; the key is the dashboard's category name, falling back to
        /// SmartScan, the first menu category, with an error log when none can be found.
        /// </summary>
        private string GetBaseDashboardViewKey()
        {
            if (_baseDashboardKey == null)
            {
                // The fallback result is cached too, so a missing category is logged only on the
                // first call.
                _baseDashboardKey = GetCategory(
                    _viewResolver.GetViewModelByView(_productNavigation.DashboardViewKey).GetType()).Match(
                    category => category,
                    () =>
                    {
                        _logger.Error("Category not found for {DashboardViewKey}", _productNavigation.DashboardViewKey);
                        return Category.SmartScan;
                    }).ToString();
            }

            return _baseDashboardKey;
        }

        /// <summary>
        /// Reads only attributes declared on the type itself, not on base classes, because inherit
        /// is false. A null type yields null.
        /// </summary>
        private static NavigationAttribute GetNavigationAttribute(Type type)
        {
            return type?
                .GetCustomAttributes(typeof(NavigationAttribute), false)
                .OfType<NavigationAttribute>()
                .SingleOrDefault();
        }
    }
}
