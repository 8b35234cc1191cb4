/*
 * Hosts the settings screen: builds the navigation tree from the pages the container lists under a
 * null parent, and switches the displayed page when the container raises SelectedPageChanged.
 * Clicking a menu item asks the container to select that page. On SelectedPageChanged the tree is
 * re-synced, and the view named after the page key plus Settings is made active. Page views are
 * numbered by their position in AllPages, and that numbering decides whether the transition slides
 * forward or back.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [Export]
    [TransientReuse]
    public class SettingsViewModel : ProxyViewModel
    {
        private readonly ISettingsPagesInfoContainer _settingsPagesInfoContainer;
        /// <summary>
        /// Maps a view name such as LogSettings to its position in AllPages.
        /// </summary>
        private Dictionary<string, int> _pageIndex;

        public SettingsViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            ISettingsPagesInfoContainer settingsPagesInfoContainer,
            IImagePathProvider imagePathProvider)
            : base(telemetryService, translationManager, viewResolver)
        {
            _settingsPagesInfoContainer = settingsPagesInfoContainer;

            RootMenuItems = _settingsPagesInfoContainer
                .GetSubPages(null)
                .Select(x => new SettingsMenuItem(x, _settingsPagesInfoContainer, OnMenuItemSelected, translationManager, imagePathProvider))
                .ToArray();

            // Must be built before any page change, because GetDirection reads it.
            CreateViewPositionIndex();

            _settingsPagesInfoContainer.SelectedPageChanged += OnSelectedPageChanged;
        }

        public SettingsMenuItem[] RootMenuItems { get; private set; }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = GetDirection(newView);
            animation = AnimationType.SlideInFromTop;
        }

        protected override void InitializeView()
        {
        }

        private void OnMenuItemSelected(string pageKey)
        {
            _settingsPagesInfoContainer.SelectPage(pageKey);

            // Re-syncs the tree right away so the clicked node's ancestors expand and other nodes
            // deselect.
            ExpandTreeView();
        }

        private void OnSelectedPageChanged(object sender, EventArgs args)
        {
            ExpandTreeView();
            SetActivePage(GetViewName(_settingsPagesInfoContainer.SelectedPage.Key));
        }

        private void ExpandTreeView()
        {
            var activePageKey = _settingsPagesInfoContainer.SelectedPage.Key;
            // Each root runs Select with the same key, and roots that do not contain it deselect
            // themselves.
            RootMenuItems.ForEach(x => x.Select(activePageKey));
        }

        private void CreateViewPositionIndex()
        {
            var idx = 0;

            // ToDictionary throws if two pages map to the same view name. idx++ numbers pages in
            // enumeration order, so the third page gets 2.
            _pageIndex = _settingsPagesInfoContainer
                .AllPages
                .ToDictionary(
                    page => GetViewName(page.Key),
                    _ => idx++);
        }

        private Direction GetDirection(object newView)
        {
            // Moving to a page later in AllPages slides forward; an earlier or equal position
            // slides back. Both view names must be keys in the index, or the lookup throws.
            return _pageIndex[GetViewName(ActivePageView)] < _pageIndex[GetViewName(newView)]
                ? Direction.Forward
                : Direction.Back;
        }

        /// <summary>
        /// A key such as Log yields LogSettings, which is also what the GetViewName overload below
        /// returns for a LogSettingsViewModel instance.
        /// </summary>
        private static string GetViewName(string key) => $"{key}Settings";

        /// <summary>
        /// Returns null for a null view; for LogSettingsViewModel it returns LogSettings.
        /// </summary>
        private static string GetViewName(object view) => view?.GetType().Name.Replace("ViewModel", string.Empty);
    }
}
