using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Spotlight.Core.Ui.MainMenu;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Core.Ui.Shell;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.TitleBar.BrandProduct;
using Dalrotia.Spotlight.Core.Ui.TitleBar.CloseButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.MinimizeButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.RestoreMaximizeButton;
using Prism.Commands;
using Xunit;

namespace Spotlight.Tests.CoreUi
{
    public class CoreUiTests
    {
        private readonly Translator _translator = new Translator();
        private readonly Navigation _navigation = new Navigation();

        [Fact]
        public void MainMenu_ListsRegisteredCategories_AndSelectingOneNavigatesToItsDefaultPage()
        {
            var model = new MainMenuModel();
            var tilesPage = new Page();
            var statusPage = new Page();
            var categories = new CategoryViewModelFactory(
                Factory.Of<ICategoryModel, IViewModel, ICategoryViewModel>((c, p) => new CategoryViewModel(c, new ImagePath(), _translator, p, Badges())),
                Factory.Of<ISecondaryCategoryModel, IViewModel, ISecondaryCategoryViewModel>((c, p) => new SecondaryCategoryViewModel(c, new ImagePath(), _translator, p, Badges())),
                Factory.Of<ICategory, ITilesViewModel>(_ => new TilesPage(tilesPage)));
            var menu = new MainMenuViewModel(model, categories, GetPrime(model, new Subject<ILicense>()), _navigation, ImmediateScheduler.Instance);

            var security = new CategoryBuilder().WithName("Security").WithRelativeOrder(2000).Build();
            var status = new CategoryBuilder().WithName("Status").WithRelativeOrder(1000).Build();
            categories.Register(status, () => statusPage);
            model.Add(status);
            model.Add(security);

            Assert.Equal(new[] { "Status", "Security" }, menu.PrimaryCategories.Select(c => c.Name));
            Assert.Equal("StatusMenuItemText", menu.PrimaryCategories.First().CaptionText);

            menu.CurrentCategory = menu.PrimaryCategories.First();
            menu.CurrentCategory = menu.PrimaryCategories.Last();
            Assert.Same(statusPage, _navigation.Pages[0]);
            Assert.Null(_navigation.Animations[0]);
            Assert.IsType<TilesPage>(_navigation.Pages[1]);
            Assert.Equal(Direction.Left, _navigation.Animations[1].Direction);

            var selection = menu.ClearSelection();
            Assert.Null(menu.CurrentCategory);
            Assert.Equal(2, _navigation.Pages.Count);
            selection.Dispose();
            Assert.Equal("Security", menu.CurrentCategory.Name);
            Assert.Equal(3, _navigation.Pages.Count);

            model.Remove(status);
            Assert.Equal(new[] { "Security" }, menu.PrimaryCategories.Select(c => c.Name));
        }

        [Fact]
        public void MainMenu_RejectsForeignCategories_AndSecondaryCategoriesNeedARegisteredPage()
        {
            var model = new MainMenuModel();
            Assert.ThrowsAny<ArgumentException>(() => model.Add(new ForeignCategory()));

            var categories = new CategoryViewModelFactory(null, null, null);
            var secondary = (ISecondaryCategoryModel)new CategoryBuilder().WithName("Help").Secondary().Build();
            Assert.Throws<InvalidOperationException>(() => categories.Create(secondary));
        }

        [Fact]
        public void MenuState_FreezePinsTheShownState_UntilReleased_AndOnlyOnce()
        {
            var model = new MainMenuModel();

            var freeze = model.FreezeMenuState(MenuState.Normal);
            model.SetState(MenuState.Small);
            Assert.Equal(MenuState.Normal, model.StateProperty.Value);
            Assert.Throws<InvalidOperationException>(() => model.FreezeMenuState(MenuState.Collapsed));

            freeze.Dispose();
            Assert.Equal(MenuState.Small, model.StateProperty.Value);
        }

        [Fact]
        public void Category_ReportsProgressNotificationAndBadges_ToItsViewModel()
        {
            var category = (ICategoryModel)new CategoryBuilder().WithName("Privacy").WithNewBadge().WithBetaBadge().Build();
            var viewModel = new CategoryViewModel(category, new ImagePath(), _translator, new Page(), Badges());

            ((ICategory)category).ReportProgress(35);
            Assert.True(viewModel.IsBackgroundTaskRunning);
            Assert.Equal(35, viewModel.BackgroundTaskProgress);
            ((ICategory)category).ReportProgress(0);
            Assert.False(viewModel.IsBackgroundTaskRunning);
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ICategory)category).ReportProgress(101));

            ((ICategory)category).ShowNotification();
            Assert.True(viewModel.IsNotificationVisible);
            Assert.Equal(new[] { "MainMenuNewBadgeText", "MainMenuBetaBadgeText" }, viewModel.Badges.Select(b => b.Text));
            Assert.Equal("imgPrivacyMenuItem", viewModel.IconPath);
        }

        [Fact]
        public void GetPrime_ShowsForNonPrimeLicenses_LessIntrusivelyWhenPaid_AndSmallWithTheMenu()
        {
            var model = new MainMenuModel();
            var licenses = new Subject<ILicense>();
            var getPrime = (GetPrimeViewModel)GetPrime(model, licenses);

            licenses.OnNext(new License(paid: false, prime: false));
            Assert.True(getPrime.IsVisible);
            Assert.Equal(Appearance.Default, getPrime.Appearance);

            licenses.OnNext(new License(paid: true, prime: false));
            Assert.True(getPrime.IsVisible);
            Assert.Equal(Appearance.LessIntrusive, getPrime.Appearance);

            licenses.OnNext(new License(paid: true, prime: true));
            Assert.False(getPrime.IsVisible);

            model.SetState(MenuState.Small);
            Assert.Equal(Mode.Small, getPrime.Mode);
        }

        [Fact]
        public void TitleBar_ButtonsFollowTheActionsOfThePage()
        {
            var titleBar = new TitleBarModel();
            var close = new CloseButtonViewModel(titleBar, null);
            var minimize = new MinimizeButtonViewModel(titleBar);
            var restore = new RestoreMaximizeButtonViewModel(titleBar);
            Assert.True(close.IsVisible && minimize.IsVisible && restore.IsVisible);

            titleBar.SetActions(TitleBarActions.LogoCenteredCloseButton);
            Assert.True(close.IsVisible);
            Assert.False(minimize.IsVisible || restore.IsVisible);

            titleBar.SetActions(TitleBarActions.Empty);
            Assert.False(close.IsVisible);
        }

        [Fact]
        public void BrandProduct_TitleOnlyForListedEditions_AndNewReleaseNoticeHidesIt()
        {
            var licenses = new Subject<ILicense>();
            var titleBar = new TitleBarModel();
            var brand = new BrandProductViewModel(new Licenses(licenses), titleBar);

            licenses.OnNext(new FreeFakeLicense());
            Assert.False(brand.IsProductTitleVisible);

            licenses.OnNext(new License(paid: true, prime: true));
            Assert.True(brand.IsPro);
            Assert.Equal("Prime", brand.ProductTitle);
            Assert.True(brand.IsProductTitleVisible);

            licenses.OnNext(new License(paid: true, prime: false));
            Assert.Equal(string.Empty, brand.ProductTitle);

            titleBar.SetActions(TitleBarActions.Default | TitleBarActions.NewRelease);
            Assert.True(brand.IsNewReleaseVisible);
            Assert.False(brand.IsProductTitleVisible);
        }

        [Fact]
        public void Tiles_ShowPerCategoryInOrder_AndOpeningOneRunsItsCommandAndSendsTelemetry()
        {
            var registry = new TilesRegistry();
            var telemetry = new Telemetry();
            var security = new CategoryBuilder().WithName("Security").Build();
            var opened = new List<string>();
            var tiles = new TilesViewModel(security, registry,
                Factory.Of<ITile, ITileViewModel>(t => new TileViewModel(t, _translator, telemetry, new ImagePath())),
                ImmediateScheduler.Instance);

            registry.AddRange(new[]
            {
                new Tile(security, "Firewall", 2, () => opened.Add("Firewall")),
                new Tile(security, "Scan", 1, () => opened.Add("Scan")),
                new Tile(KnownCategories.Privacy, "Vpn", 0, () => opened.Add("Vpn")),
            });

            Assert.Equal(new[] { "Scan", "Firewall" }, tiles.Tiles.Select(t => t.Name));
            var scan = tiles.Tiles.First();
            Assert.Equal("SecurityScanTileTitle", scan.Title);

            scan.OpenCommand.Execute(null);
            Assert.Equal(new[] { "Scan" }, opened);
            Assert.Equal(new[] { "Spotlight Security Click", "Spotlight Button Click" }, telemetry.Events);
            Assert.Equal(new[] { "security_click", "button_click" }, telemetry.Properties.Select(p => p.Name));
            Assert.Equal("security_Scan", telemetry.Properties[1].Value);

            registry.Remove(registry.GetTiles(security).First());
            Assert.Equal(new[] { "Firewall" }, tiles.Tiles.Select(t => t.Name));

            registry.Add(new Tile(security, "Vault", 1.5, () => opened.Add("Vault")));
            Assert.Equal(new[] { "Vault", "Firewall" }, tiles.Tiles.Select(t => t.Name));
        }

        [Fact]
        public void Dialogs_ShowOneAtATimeInTheOverlay()
        {
            var dialogs = new DialogService();
            var overlay = new OverlayViewModel(dialogs);
            var first = new Page();
            var second = new Page();

            dialogs.Show(first);
            dialogs.Show(second);
            Assert.Same(second, overlay.Content);

            dialogs.Close();
            Assert.Null(overlay.Content);
        }

        private IBadgeFactory Badges() => new BadgeFactory(Factory.Of<CategoryBadge, IBadgeViewModel>(b => new BadgeViewModel(_translator, b)));

        private static IGetPrimeViewModel GetPrime(MainMenuModel menu, IObservable<ILicense> licenses) =>
            new GetPrimeViewModel(new GetPrimeModel(new Licenses(licenses), new GetPrimeCommand()), menu, new ColorSchemes());

        private sealed class Page : IViewModel
        {
        }

        private sealed class TilesPage : Prism.Mvvm.BindableBase, ITilesViewModel
        {
            public TilesPage(Page page) => Page = page;

            public Page Page { get; }

            public IEnumerable<ITileViewModel> Tiles => Enumerable.Empty<ITileViewModel>();

            public void Dispose()
            {
            }
        }

        private sealed class ForeignCategory : ICategory
        {
            public string Name => "Foreign";

            public void ShowNotification()
            {
            }

            public void HideNotification()
            {
            }

            public void ReportProgress(Progress progress)
            {
            }
        }

        private sealed class Tile : ITile
        {
            public Tile(ICategory category, string name, double order, Action open)
            {
                Category = category;
                Name = name;
                TelemetryName = name;
                RelativeOrder = order;
                Command = new DelegateCommand(open);
            }

            public ICategory Category { get; }

            public double RelativeOrder { get; }

            public string Name { get; }

            public string TelemetryName { get; }

            public ICommand Command { get; }

            public TileKind Kind => TileKind.Installed;
        }

        private class License : ILicense
        {
            private readonly bool _paid;
            private readonly bool _prime;

            public License(bool paid, bool prime)
            {
                _paid = paid;
                _prime = prime;
            }

            public string DisplayText => "Prime";

            public bool IsFree() => !_paid;

            public bool IsPaid() => _paid;

            public bool IsAdFree() => false;

            public bool IsPrime() => _prime;

            public bool IsAvPro() => false;

            public bool IsIsec() => false;

            public bool IsAos() => false;

            public bool IsTotalSecurity() => false;
        }

        private sealed class FreeFakeLicense : License, IFakeLicense
        {
            public FreeFakeLicense() : base(paid: false, prime: false)
            {
            }
        }

        private sealed class Licenses : ILicenseModel
        {
            public Licenses(IObservable<ILicense> feed) => LicenseFeed = feed;

            public IObservable<ILicense> LicenseFeed { get; }
        }

        private sealed class GetPrimeCommand : DelegateCommand, IGetPrimeCommand
        {
            public GetPrimeCommand() : base(() => { })
            {
            }
        }

        private sealed class ColorSchemes : IColorSchemeProvider
        {
            public IObservable<ColorScheme> Feed => Observable.Return(ColorScheme.Dark);
        }

        private sealed class ImagePath : IImagePathProvider
        {
            public string GetImagePath(string resourceKey) => resourceKey;
        }

        private sealed class Translator : ITranslator
        {
            public System.Globalization.CultureInfo CurrentLanguage => null;

            public IObservable<Unit> LanguageChangeFeed { get; } = new Subject<Unit>();

            public string Translate(string key) => key;

            public string TranslateFormat(string key, params object[] args) => key;

            public string TranslatePlural(string key, long count) => key;

            public bool ContainsKey(string key) => true;
        }

        private sealed class Telemetry : ITelemetry
        {
            public List<string> Events { get; } = new List<string>();

            public List<TelemetryEventProperty> Properties { get; } = new List<TelemetryEventProperty>();

            public ITelemetryEvent CreateEvent(string name)
            {
                Events.Add(name);
                return new Event(this);
            }

            private sealed class Event : ITelemetryEvent
            {
                private readonly Telemetry _owner;

                public Event(Telemetry owner) => _owner = owner;

                public ITelemetryEvent WithProperty(string name, object value) => WithProperty(new TelemetryEventProperty(name, value));

                public ITelemetryEvent WithProperty(TelemetryEventProperty property)
                {
                    _owner.Properties.Add(property);
                    return this;
                }

                public ITelemetryEvent WithOptionalProperty(string name, bool value) => this;

                public ITelemetryEvent WithOptionalProperty(Maybe<TelemetryEventProperty> property) => this;

                public void Send()
                {
                }
            }
        }

        private sealed class Navigation : INavigationService
        {
            public List<IViewModel> Pages { get; } = new List<IViewModel>();

            public List<IAnimation> Animations { get; } = new List<IAnimation>();

            public string CurrentViewKey => null;

            public T NavigateTo<T>(T page, IAnimation animation) where T : class, IViewModel
            {
                Pages.Add(page);
                Animations.Add(animation);
                return page;
            }

            public T NavigateTo<T>() where T : class, IViewModel => throw new NotSupportedException();

            public T NavigateTo<T>(T page) where T : class, IViewModel => NavigateTo(page, null);

            public T NavigateTo<T>(IAnimation animation) where T : class, IViewModel => throw new NotSupportedException();

            public void NavigateBack() => throw new NotSupportedException();

            public void NavigateToMainPage() => throw new NotSupportedException();

            public void NavigateToDashboard() => throw new NotSupportedException();

            public void SetDashboardAsCurrentView() => throw new NotSupportedException();

            public IDisposable RegisterNavigateBack(Action navigateBack) => throw new NotSupportedException();

            public bool IsNavigateBackRegistered() => false;

            public void UpdateCurrentViewKey(string viewKey) => throw new NotSupportedException();
        }

        private static class Factory
        {
            public static IFactory<TIn, TOut> Of<TIn, TOut>(Func<TIn, TOut> create) => new Lambda<TIn, TOut>(create);

            public static IFactory<TIn1, TIn2, TOut> Of<TIn1, TIn2, TOut>(Func<TIn1, TIn2, TOut> create) => new Lambda<TIn1, TIn2, TOut>(create);

            private sealed class Lambda<TIn, TOut> : IFactory<TIn, TOut>
            {
                private readonly Func<TIn, TOut> _create;

                public Lambda(Func<TIn, TOut> create) => _create = create;

                public TOut Create(TIn dependency) => _create(dependency);
            }

            private sealed class Lambda<TIn1, TIn2, TOut> : IFactory<TIn1, TIn2, TOut>
            {
                private readonly Func<TIn1, TIn2, TOut> _create;

                public Lambda(Func<TIn1, TIn2, TOut> create) => _create = create;

                public TOut Create(TIn1 dependency1, TIn2 dependency2) => _create(dependency1, dependency2);
            }
        }
    }
}
