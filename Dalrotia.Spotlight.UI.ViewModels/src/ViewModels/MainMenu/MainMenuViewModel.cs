/*
 * The main menu's view model. It reads its items lazily from the menu item factory and reacts to
 * the factory's selection and hover events, notification requests, menu state requests, settings
 * changes, and status or licence changes. It keeps two menu states: the one last requested and the
 * one shown, which StartHoverMenu forces to Extended until StopHoverMenu restores the requested
 * one. Moving the selection raises NewContentSet, updates the navigation view key and clears the
 * old item. The Prime/Pro button is refreshed at construction, on every status change and on every
 * licence feed value, using the last known status.
 */
using System.ComponentModel;
using DryIocAttributes;
using System.Linq;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Events;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow;
using IExecutionService = Dalrotia.Functional.IExecutionService<Dalrotia.Spotlight.Common.Interface.Response.StatusType>;
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Core.Ui.Licensing;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    [ExportEx(typeof(IMainMenuViewModel), IfAlreadyExported.AppendNotKeyed)]
    public sealed class MainMenuViewModel : DisposableViewModel, IMainMenuViewModel
    {
        /// <summary>
        /// Raised with the new view key, an animation type and a direction when the selection moves
        /// from one item to a different one.
        /// </summary>
        public event Action<string, AnimationType, Direction> NewContentSet;

        /// <summary>
        /// Only these categories open a popup tiles menu on hover; hovering any other category
        /// hides the popup.
        /// </summary>
        private static readonly Category[] ExpandableCategories = { Category.Security, Category.Privacy, Category.Performance };
        private readonly IViewResolver _viewResolver;
        private readonly Lazy<INavigationService> _navigationService;
        private readonly ICurrentUserSettings _settings;
        private readonly IGetPrimeOrProButtonInfoProvider _getPrimeOrProButtonInfoProvider;
        private readonly IProduct _product;
        private MenuState _menuState;
        /// <summary>
        /// The state last requested through MenuStateChanged, restored when hovering stops. It
        /// holds the enum's default value until the first request arrives.
        /// </summary>
        private MenuState _originalMenuState;
        private bool _showingHoverMenu;
        /// <summary>
        /// The last known status. Kept so a refresh without a status value can still ask for button
        /// info.
        /// </summary>
        private StatusType _status;

        /// <summary>
        /// This collection is dynamic.
        /// Please add new MainMenuItems depending on OEM requirements in the MenuItemFactory
        /// </summary>
        private readonly Lazy<IEnumerable<IMainMenuItem>> _lazyItems;

        public MainMenuViewModel(
            IStatusService statusService,
            IViewResolver viewResolver,
            Lazy<INavigationService> navigationService,
            ICurrentUserSettings settings,
            IMenuItemFactory itemFactory,
            IMainMenuNotificationRequests menuNotification,
            IGetPrimeOrProButtonInfoProvider getPrimeOrProButtonInfoProvider,
            IProduct product,
            ILicenseModel licenseModel)
        {
            _viewResolver = viewResolver;
            _navigationService = navigationService;
            _settings = settings;
            _getPrimeOrProButtonInfoProvider = getPrimeOrProButtonInfoProvider;
            _product = product;

            menuNotification.ShowNotificationRequested += ShowNotification;
            // special case because the tab grouping menus request to be invisible even though they are not overlay menus
            menuNotification.MenuStateChanged += SetMenuState;
            // The menu starts Extended while _originalMenuState is still the default, so
            // StopHoverMenu before any state request restores that default.
            MenuState = MenuState.Extended;

            // Reading the factory's Items waits until MenuItems is first accessed. Lazy then
            // returns that same enumerable on every later access.
            _lazyItems = new Lazy<IEnumerable<IMainMenuItem>>(() => itemFactory.Items);

            itemFactory.SelectedItemChanged += OnSelectedItemChanged;
            itemFactory.HoveredItemChanged += OnHoveredItemChanged;
            _settings.SettingChanged += OnSettingChanged;

            statusService.StatusChanged += (_, args) => UpdatePrimeOrProButton(args.Value);

            // update prime button
            AddAnchor(licenseModel.LicenseFeed.Subscribe(l => UpdatePrimeOrProButton(statusService.GetStatus())));
            // An initial refresh so the button matches the current status before any event
            // arrives.
            UpdatePrimeOrProButton(statusService.GetStatus());
        }

        public IEnumerable<IMainMenuItem> MenuItems => _lazyItems.Value;

        public MenuState MenuState
        {
            get => _menuState;
            private set => SetProperty(ref _menuState, value);
        }

        public IMainMenuItem FindItem(string viewKey)
        {
            // Compares the category's enum name with viewKey exactly and returns null if none
            // matches.
            return MenuItems.FirstOrDefault(x => x.Category.ToString() == viewKey);
        }

        public void SelectTab(Category category)
        {
            // An unknown category leaves the selection unchanged. Otherwise setting IsSelected
            // starts the item's own selection handling.
            var item = MenuItems.FirstOrDefault(x => x.Category == category);
            if (item == null)
            {
                return;
            }
            item.IsSelected = true;
        }

        public void StartHoverMenu()
        {
            _showingHoverMenu = true;
            MenuState = MenuState.Extended;
        }

        public void StopHoverMenu()
        {
            _showingHoverMenu = false;
            // Puts back the state last requested, including any request that arrived while
            // hovering and was only recorded.
            MenuState = _originalMenuState;
        }

        public IMainMenuItem SelectedItem()
        {
            return MenuItems.FirstOrDefault(x => x.IsSelected);
        }

        private void OnSelectedItemChanged(Category category)
        {
            IMainMenuItem newSelection = MenuItems.FirstOrDefault(x => x.Category == category);
            // With an Overlay menu requested and a visible new item, nothing here changes. When no
            // item matches, the null check counts it as hidden, so handling continues.
            if (_originalMenuState == MenuState.Overlay && !(newSelection?.IsHidden ?? true))
            {
                return;
            }
            // reset also IsSelected flags
            IMainMenuItem oldSelection = MenuItems.FirstOrDefault(x => x.IsSelected && !ReferenceEquals(x, newSelection));
            if (oldSelection != null)
            {
                // For example, moving from PageIndex 1 to PageIndex 3 gives Direction.Up; moving
                // from 3 to 1 gives Direction.Down.
                var animationType = newSelection.AllowsContentAnimation ? AnimationType.BoundToLabel : AnimationType.None;
                var direction = oldSelection.PageIndex < newSelection.PageIndex ? Direction.Up : Direction.Down;
                NewContentSet?.Invoke(newSelection.Category.ToString(), animationType, direction);
                _navigationService.Value.UpdateCurrentViewKey(newSelection.Category.ToString());

                // The old item is cleared only after listeners and navigation have been told about
                // the new view.
                oldSelection.IsSelected = false;
                return;
            }

            // if new page is same as old page still call show view
           var newPage = _viewResolver.GetViewModelByView(newSelection.Category.ToString());
            // This is reached when no other item is selected. If the new item is the selected one
            // and its view model is a ToolTilesProxyViewModel, that view is reset to its default
            // active state.
            if(MenuItems.FirstOrDefault(x => x.IsSelected) == newSelection &&
                newPage is ToolTilesProxyViewModel toolTiles)
            {
                toolTiles.SetDefaultActive();
            }
        }

        private void OnHoveredItemChanged(Category pageId)
        {
            // With the Sidebar menu style, hovering has no effect.
            if (_product.MainMenuStyle == MainMenuStyle.Sidebar)
            {
                return;
            }
            var mainContentViewModel = (MainContentViewModel)_viewResolver.GetViewModelByView("MainWindow");

            if (!ExpandableCategories.Contains(pageId))
            {
                mainContentViewModel.HidePopupMenu();
                return;
            }

            var selectedItem = MenuItems.FirstOrDefault(x => x.Category == pageId);
            // For example, Security gives "SecurityTiles". With no matching item the null
            // concatenates away and the key is just "Tiles".
            var viewKey = selectedItem?.Category.ToString() + "Tiles";

            var viewModel = _viewResolver.GetViewModelByView(viewKey);
            if (viewModel == null)
            {
                return;
            }
            // The tiles view model is told it is being shown before its view goes into the popup.
            viewModel.OnShowView(typeof(MainContentViewModel));

            mainContentViewModel.MenuPageContent = _viewResolver.GetView(viewKey);
            mainContentViewModel.ShowPopupMenu();
        }

        private void ShowNotification(MainMenuNotificationArgs args)
        {
            // An item matches either by the CategoryType's type name or by the Category value; the
            // first match gets the notification flag.
            IMainMenuItem item = MenuItems.FirstOrDefault(x => x.Category.ToString() == args.CategoryType?.Name || x.Category == args.Category);
            if (item == null)
            {
                return;
            }
            item.ShowNotification = true;
        }

        private MainMenuItemGetPrimeOrPro FindPrimeOrProButton()
        {
            return MenuItems.OfType<MainMenuItemGetPrimeOrPro>().FirstOrDefault();
        }


        private void OnSettingChanged(object sender, SettingChangeArgs e)
        {
            // Only the ColorScheme key in the UserInterface section refreshes the button icon.
            if (e.Section == SettingsSections.UserInterface && e.Key == "ColorScheme")
            {
                FindPrimeOrProButton()?.UpdateIcon();
            }
        }

        private void UpdatePrimeOrProButton(StatusType? status = default)
        {
            // With no status given, the cached status is used again.
            if (status.HasValue)
            {
                _status = status.Value;
            }

            FindPrimeOrProButton()?.Update(_getPrimeOrProButtonInfoProvider.GetButtonInfo(_status));
        }

        private void SetMenuState(MenuState menuState)
        {
            _originalMenuState = menuState;
            // While the hover menu is showing, the request is only recorded so hovering stays
            // Extended; StopHoverMenu applies it later.
            if (!_showingHoverMenu)
            {
                MenuState = menuState;
            }
        }
    }
}
