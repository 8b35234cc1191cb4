/*
 * Builds the main menu items once, on the first read of Items, and returns the cached array
 * afterwards. Each upper and lower definition first passes through every registered transformer in
 * order. It is then turned into a page, get-prime-or-pro or separator item. Each item is docked
 * top or bottom and given a page index, a hidden flag and an optional runtime property provider
 * from the container. The factory listens to item property changes to re-raise selection and hover
 * as category events, hooks each item to language changes, and disposes all created items with
 * itself.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using IContainer = DryIoc.IContainer;
using DryIocAttributes;
using System.ComponentModel.Composition;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    [Export(typeof(IMenuItemFactory))]
    public class MenuItemFactory : IMenuItemFactory, IDisposable
    {
        private readonly IMainNavigation _mainNavigation;
        private readonly ITranslationManager _translationManager;
        private readonly IAppCommandsDispatcher _commandDispatcher;
        private readonly ITaskRunner _taskRunner;
        private readonly IImagePathProvider _imagePathProvider;
        private readonly IList<IMenuItemDefinitionTransformer> _menuItemDefinitionTransformers;
        private readonly IMainMenuDefinition _mainMenu;
        private readonly IContainer _container;
        private readonly CompositeDisposable _anchors = new CompositeDisposable();
        /// <summary>
        /// Stays null until Items is first read. After that, the definitions and transformers are
        /// not consulted again.
        /// </summary>
        private IMainMenuItem[] _menuItems;

        public MenuItemFactory(ITranslationManager translationManager, IMainNavigation mainNavigation, IMainMenuDefinition mainMenu, IAppCommandsDispatcher commandDispatcher, ITaskRunner taskRunner, IImagePathProvider imagePathProvider, IList<IMenuItemDefinitionTransformer> menuItemDefinitionTransformers, IContainer container)
        {
            _mainNavigation = mainNavigation;
            _translationManager = translationManager;
            _commandDispatcher = commandDispatcher;
            _taskRunner = taskRunner;
            _imagePathProvider = imagePathProvider;
            _mainMenu = mainMenu;
            _menuItemDefinitionTransformers = menuItemDefinitionTransformers;
            _container = container;
        }

        public IEnumerable<IMainMenuItem> Items
        {
            get
            {
                if (_menuItems == null)
                {
                    // Transformations run before Create, so an item type replaced by a transformer
                    // decides which item class gets built.
                    var upperItems = _mainMenu.UpperItems.Select(ApplyTransformations)
                                                         .ToArray();
                    var lowerItems = _mainMenu.LowerItems.Select(ApplyTransformations)
                                                         .ToArray();

                    // Page indices run through the upper items first, and lower items continue
                    // after them. For example, 3 upper and 2 lower items get indices 0, 1, 2 and
                    // 3, 4.
                    var upperMenuItems = Enumerable.Range(0, upperItems.Length)
                                                   .Select(i => Create(upperItems[i], index: i, upper: true));
                    var lowerMenuItems = Enumerable.Range(0, lowerItems.Length)
                                                   .Select(i => Create(lowerItems[i], index: i + upperItems.Length, upper: false));

                    // The returned array lists lower items before upper ones, so array order
                    // differs from PageIndex order.
                    _menuItems = lowerMenuItems.Concat(upperMenuItems)
                                               .ToArray();
                    // Registering the items here means Dispose on the factory also disposes every
                    // created item.
                    _anchors.AddRange(_menuItems);
                }

                return _menuItems;
            }
        }

        /// <summary>
        /// Both events report a category rather than the item itself.
        /// </summary>
        public event Action<Category> SelectedItemChanged, HoveredItemChanged;

        public void Dispose() { _anchors.Dispose(); }

        private IMainMenuItem Create(MenuItemDefinition info, int index, bool upper)
        {
            MainMenuItemPage menuItem;
            switch (info.ItemType)
            {
                case MenuItemType.Instructions:
                case MenuItemType.External:
                case MenuItemType.Build:
                case MenuItemType.AntivirusExplicitApply:
                case MenuItemType.SecureBrowserWarmup:
                    menuItem = new MainMenuItemPage(info, _imagePathProvider);
                    break;

                case MenuItemType.GetPrimeOrProAction:
                    menuItem = new MainMenuItemGetPrimeOrPro(info, _imagePathProvider, _commandDispatcher, _taskRunner);
                    break;

                case MenuItemType.Separator:
                    menuItem = new MainMenuItemSeparator(info, _imagePathProvider);
                    break;

                default:
                    // Any other type, including one set by a transformer, makes the first read of
                    // Items throw.
                    throw new Exception($"Trying to create unknown menu item type: {info.ItemType}");
            }

            menuItem.MenuDocking = upper ? Dock.Top : Dock.Bottom;
            menuItem.IsSelected = info.IsDefaultSelected;
            menuItem.PageIndex = index;

            // && binds tighter than ||, so an item is hidden when it is the secure-browser warmup,
            // or when it is a separator and the navigation does not use a left separator.
            menuItem.IsHidden = info.ItemType == MenuItemType.SecureBrowserWarmup || info.ItemType == MenuItemType.Separator && !_mainNavigation.LeftNavigationSeparator;

            // The definition's provider key selects a named registration.
            // IfUnresolved.ReturnDefault leaves the property null instead of throwing when nothing
            // is registered under that key.
            menuItem.PropertyProvider = _container.Resolve<IRuntimePropertyProvider>(info.RuntimeVisibilityProvider, IfUnresolved.ReturnDefault);

            menuItem.PropertyChanged += OnToolbarInfoPropertyChanged;
            // Each item handles language changes itself, so the factory does not rebuild the menu
            // when the language changes.
            _translationManager.LanguageChanged += menuItem.OnLanguageChanged;

            return menuItem;
        }

        private void OnToolbarInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders that are not menu items are ignored.
            if (!(sender is IMainMenuItem itemInfo)) return;

            // Only a selection turning on is reported; deselecting an item raises nothing.
            if (e.PropertyName == nameof(itemInfo.IsSelected) && itemInfo.IsSelected)
            {
                SelectedItemChanged?.Invoke(itemInfo.Category);
            }

            if (e.PropertyName == nameof(itemInfo.IsHovered))
            {
                // Hover end is reported as Category.None, not as the item's category.
                HoveredItemChanged?.Invoke(itemInfo.IsHovered ? itemInfo.Category : Category.None);
            }
        }

        /// <summary>
        /// Aggregate feeds each transformer the previous one's output, in list order. With no
        /// transformers, the definition is returned unchanged.
        /// </summary>
        private MenuItemDefinition ApplyTransformations(MenuItemDefinition menuItem) =>
            _menuItemDefinitionTransformers.Aggregate(menuItem, (item, transformer) => transformer.Transform(item));
    }
}
