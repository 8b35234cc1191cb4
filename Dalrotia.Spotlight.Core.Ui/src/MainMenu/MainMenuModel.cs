/*
 * Holds the main menu's primary and secondary categories and its size state, and presents them as
 * sorted collections of view models bound to the UI. MainMenuModel keeps two caches keyed by
 * category name. Add and Remove accept the public category interfaces but require the model
 * interfaces that CategoryBuilder's objects implement. MainMenuViewModel turns each cache into a
 * sorted, UI-bound collection of view models. Selecting a category navigates to its default page,
 * with a slide direction chosen by comparing the old and new items. MenuStateConverter maps the
 * state to a width.
 */
using System;
using System.Collections.Generic;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Api;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using IMainMenuCategoriesRegistry = Dalrotia.Spotlight.Core.Ui.MainMenu.Categories.IMainMenuCategoriesRegistry;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Spotlight.Core.Ui.Reactive;
using IReactiveProperty = Dalrotia.Spotlight.Core.Reactive.IReactiveProperty<Dalrotia.Spotlight.Core.Ui.MainMenu.MenuState>;
using IUpdateableReactiveProperty = Dalrotia.Spotlight.Core.Reactive.IUpdateableReactiveProperty<Dalrotia.Spotlight.Core.Ui.MainMenu.MenuState>;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    internal sealed class MainMenuModel : IMainMenuModel, IMenuStateController, IDisposable, IMainMenuController, IMainMenuCategoriesRegistry
    {
        /// <summary>
        /// Both caches are keyed by Name. Adding a category whose name already exists replaces the
        /// earlier entry instead of adding a duplicate.
        /// </summary>
        private readonly ISourceCache<ICategoryModel, string> _categories;
        private readonly ISourceCache<ISecondaryCategoryModel, string> _secondaryCategories;

        private readonly IFreezableReactiveProperty<MenuState, IUpdateableReactiveProperty> _stateProperty;

        public MainMenuModel()
        {
            _categories = new SourceCache<ICategoryModel, string>(x => x.Name);
            _secondaryCategories = new SourceCache<ISecondaryCategoryModel, string>(x => x.Name);

            // The state starts as Normal. SetState writes to the underlying updateable source,
            // while FreezeMenuState goes through the freezable wrapper and returns the handle that
            // Freeze gives.
            _stateProperty = ReactiveProperty.MakeFreezable(ReactiveProperty.CreateUpdateable(MenuState.Normal));

            // Each subscription to the wrapped Connect stream first receives the cache's current
            // items and then later changes, so subscribers that attach late still see existing
            // categories.
            PrimaryCategories = CategoriesSource.Wrap(_categories);
            SecondaryCategories = CategoriesSource.Wrap(_secondaryCategories);
        }

        public IReactiveProperty StateProperty => _stateProperty;

        public ICategoriesSource<ICategoryModel> PrimaryCategories { get; }

        public ICategoriesSource<ISecondaryCategoryModel> SecondaryCategories { get; }

        public void Add(ICategory category)
        {
            // The cast on the next line relies on this check.
            Guard.IsOfType<ICategoryModel>(category, nameof(category));

            _categories.AddOrUpdate((ICategoryModel)category);
        }

        public void Add(ISecondaryCategory category)
        {
            Guard.IsOfType<ISecondaryCategoryModel>(category, nameof(category));

            _secondaryCategories.AddOrUpdate((ISecondaryCategoryModel)category);
        }

        public void Remove(ICategory category)
        {
            Guard.IsOfType<ICategoryModel>(category, nameof(category));

            // SourceCache removes by the key computed from the item, so any entry with the same
            // Name is removed.
            _categories.Remove((ICategoryModel)category);
        }

        public void Remove(ISecondaryCategory category)
        {
            Guard.IsOfType<ISecondaryCategoryModel>(category, nameof(category));

            _secondaryCategories.Remove((ISecondaryCategoryModel)category);
        }

        public void Dispose()
        {
            _categories.Dispose();
            _secondaryCategories.Dispose();
        }

        public void SetState(MenuState state) => _stateProperty.Source.Update(state);

        public IDisposable FreezeMenuState(MenuState state) => _stateProperty.Freeze(state);

        /// <summary>
        /// This wrapper exposes only the change stream, so consumers of PrimaryCategories and
        /// SecondaryCategories cannot reach the cache itself.
        /// </summary>
        private sealed class CategoriesSource<T> : ICategoriesSource<T>, IObservable<IChangeSet<T, string>>
            where T : IMainMenuItemModel
        {
            private readonly IObservable<IChangeSet<T, string>> _source;

            public CategoriesSource(IObservable<IChangeSet<T, string>> source)
            {
                _source = source;
            }

            public IDisposable Subscribe(IObserver<IChangeSet<T, string>> observer)
                => _source.Subscribe(observer);
        }

        private static class CategoriesSource
        {
            public static ICategoriesSource<T> Wrap<T>(IConnectableCache<T, string> source)
                where T : IMainMenuItemModel
                => new CategoriesSource<T>(source.Connect());
        }
    }

    internal sealed class MainMenuViewModel : DisposableViewModel, IMainMenuViewModel
    {
        private readonly ObservableCollectionExtended<ICategoryViewModel> _primaryCategories = new ObservableCollectionExtended<ICategoryViewModel>();
        private readonly ObservableCollectionExtended<ISecondaryCategoryViewModel> _secondaryCategories = new ObservableCollectionExtended<ISecondaryCategoryViewModel>();

        private readonly IMainMenuModel _model;
        private readonly INavigationService _navigation;

        private IMainMenuItemViewModel _currentCategory;

        public MainMenuViewModel(
            IMainMenuModel model,
            ICategoryViewModelFactory categoryFactory,
            IGetPrimeViewModel getPrime,
            INavigationService navigation,
            [Import("UiScheduler")] IScheduler uiScheduler)
        {
            _model = model;
            _navigation = navigation;
            GetPrime = getPrime;

            // MenuState is computed from the model, so it gets a change notification on every
            // state value.
            AddAnchor(model.StateProperty.Subscribe(_ => RaisePropertyChanged(nameof(MenuState))));

            // Steps run in order: sort by RelativeOrder, create a view model per category, switch
            // to the UI scheduler, then bind. Only the binding into the collection the view reads
            // happens on the UI scheduler. DisposeMany disposes each view model when its category
            // leaves the cache.
            AddAnchor(model.PrimaryCategories
                .SortBy(x => x.RelativeOrder)
                .Select(categoryFactory.Create)
                .ObserveOn(uiScheduler)
                .Bind(_primaryCategories)
                .DisposeMany()
                .Subscribe());

            // For secondary categories, Create throws when no default page was registered, so the
            // page must be registered before the category is added.
            AddAnchor(model.SecondaryCategories
                .SortBy(x => x.RelativeOrder)
                .Select(categoryFactory.Create)
                .ObserveOn(uiScheduler)
                .Bind(_secondaryCategories)
                .DisposeMany()
                .Subscribe());

            // The GetPrime view model and the model join the subscriptions as anchors of this view
            // model.
            AddAnchor(getPrime);
            AddAnchor(model);
        }

        public IEnumerable<ICategoryViewModel> PrimaryCategories => _primaryCategories;

        public IEnumerable<ISecondaryCategoryViewModel> SecondaryCategories => _secondaryCategories;

        public IMainMenuItemViewModel CurrentCategory
        {
            get => _currentCategory;

            set
            {
                var oldValue = _currentCategory;

                // Navigation happens only when the value changes and is not null, so setting null
                // clears the selection without navigating. The first selection has no previous
                // item and navigates with no animation.
                if (SetProperty(ref _currentCategory, value, nameof(CurrentCategory)) &&
                    value!= null)
                {
                    IAnimation animation = oldValue == null
                        ? null
                        : CreateAnimation(oldValue, value);

                    _navigation.NavigateTo(value.DefaultPage, animation);
                }
            }
        }

        public IGetPrimeViewModel GetPrime { get; }

        public MenuState MenuState => _model.StateProperty.Value;

        public IDisposable FreezeMenuState(MenuState state) => _model.FreezeMenuState(state);

        /// <summary>
        /// Clears the selection and returns a handle that restores the previous category when
        /// disposed. Restoring starts from null, so it navigates again without animation. If
        /// nothing was selected, restoring sets null and does nothing.
        /// </summary>
        public IDisposable ClearSelection()
        {
            var lastCategory = CurrentCategory;
            CurrentCategory = null;

            return System.Reactive.Disposables.Disposable.Create(() => CurrentCategory = lastCategory);
        }

        /// <summary>
        /// If the old item compares greater than the new one, the animation slides right;
        /// otherwise, including when both compare equal, it slides left.
        /// </summary>
        private static IAnimation CreateAnimation(
            IMainMenuItemViewModel oldValue,
            IMainMenuItemViewModel value)
            => new Animation(oldValue.CompareTo(value) > 0 ? Direction.Right : Direction.Left);

        private sealed class Animation : IAnimation
        {
            public Animation(Direction direction) => Direction = direction;

            public double Duration => 0.4;

            public double EasingAmplitude => 0.15;

            public Direction Direction { get; }
        }
    }

    internal sealed class MenuStateConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Collapsed maps to 0, Small to 70 and Normal to 180. Any other state or any non-MenuState
        /// input returns UnsetValue, which makes the WPF binding use its fallback.
        /// </summary>
        private static readonly Dictionary<MenuState, double> StateToWidthMap = new Dictionary<MenuState, double>
        {
            {MenuState.Collapsed, 0},
            {MenuState.Small, 70},
            {MenuState.Normal, 180},
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value is MenuState state && StateToWidthMap.TryGetValue(state, out double result)
                ? result
                : System.Windows.DependencyProperty.UnsetValue;

        /// <summary>
        /// Conversion works in one direction only, so this converter suits only one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }
}
