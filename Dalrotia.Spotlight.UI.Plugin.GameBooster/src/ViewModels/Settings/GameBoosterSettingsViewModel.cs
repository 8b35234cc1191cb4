/*
 * Backs the game booster settings view: the overall on/off switch, a group of optimization
 * options, the user's tamper list of executables and the list of games excluded from detection.
 * Settings are loaded through a settings initializer in the constructor, and the lists are rebuilt
 * into display collections each time the view is shown or edited. All edited values are written
 * back in one collection call when the view starts hiding. Excluding games goes through two popups
 * in turn, a picker and then a confirmation, and only confirming adds the selected games. Changing
 * any optimization option recomputes the overall switch.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using DryIocAttributes;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Settings;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.Util;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows.Input;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.Extensions;

    [ExportEx]
    public class GameBoosterSettingsViewModel : ViewModel
    {
        private readonly ISettingsServiceClient _settingsServiceClient;
        private readonly IGameBoosterServiceClient _gameBoosterClient;
        private readonly IOpenFileDialog _openFileDialog;

        /// <summary>
        /// Only files ending in .exe can be added to the tamper list.
        /// </summary>
        private const string TamperListFileExtensionType = "exe";

        /// <summary>
        /// Set as the constructor's last step, so OnSettingChanged ignores any change event raised
        /// while the constructor is still loading settings.
        /// </summary>
        private readonly bool _isInitialized;

        public ObservableCollection<EditableListItemViewModel> EditableTamperBlackList { get; set; } = new ObservableCollection<EditableListItemViewModel>();
        public ObservableCollection<EditableListItemViewModel> EditableExclusionList { get; set; } = new ObservableCollection<EditableListItemViewModel>();
        public AddToExclusionListViewModel AddToExclusionListContext { get; set; } = new AddToExclusionListViewModel();
        public AddCancelPopupViewModel AddOrCancelContext { get; set; } = new AddCancelPopupViewModel();

        public GameBoosterSettingsViewModel(ISettingsServiceClient settingsServiceClient, IGameBoosterServiceClient gameBoosterClient, IOpenFileDialog openFileDialog, ITelemetryServiceClient telemetryService, ITranslator translator)
            : base(telemetryService, translator)
        {
            // The dictionary links the OptimizationOptions property to a settings group. Nothing
            // else here assigns OptimizationOptions, so the code relies on Initialize to fill it;
            // every setting change is routed to OnSettingChanged.
            var settingsInitializer = new SettingsInitializer(translator, settingsServiceClient, "GameBooster")
            {
                SettingsGroups = new Dictionary<string, string>
                {
                    ["OptimizationOptions"] = "OptimizationSettingsGroup",
                },
                SettingChanged = OnSettingChanged,
            };

            IsFeatureOn = new SettingsItem(translator, "IsFeatureOn", "GameBooster");
            TamperBlackList = new SettingsItem(translator, "TamperBlacklist", "GameBooster");
            WhiteListedApps = new SettingsItem(translator, "DetectionWhitelist", "GameBooster");
            ExcludedGames = new SettingsItem(translator, "DetectionBlacklist", "GameBooster");
            settingsInitializer.Initialize(this);
            // Raised by hand because OptimizationOptions is a plain auto-property whose setter
            // sends no change notification.
            RaisePropertyChanged(nameof(OptimizationOptions));
            _settingsServiceClient = settingsServiceClient;
            _openFileDialog = openFileDialog;

            _gameBoosterClient = gameBoosterClient;

            RegisterForPropertyChanges();
            _isInitialized = true;
        }

        public SettingsItem IsFeatureOn { get; set; }
        public List<SettingsItem> OptimizationOptions { get; set; }
        public SettingsItem TamperBlackList { get; set; }

        public SettingsItem WhiteListedApps { get; set; }
        public SettingsItem ExcludedGames { get; set; }

        public IEnumerable<string> BuiltInWhiteListedApps { get; set; }

        public bool IsExcludeGamePopupOpen
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public bool IsExcludeGameConfimrationPopup
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Every edit made on this page is sent to the settings service here, in one batch,
            // when the view begins to hide.
            SaveSettings();
            base.OnStartHidingView(newViewModel);
        }

        public override void OnShowView(object previousViewModel)
        {
            // The built-in apps must be fetched first because CreateTamperAppsList reads them.
            // Both popups are then reset, so reopening the page starts with neither open.
            BuiltInWhiteListedApps = GetBuiltInWhitelistedApps();
            CreateTamperAppsList();
            CreateExcludedGamesList();
            IsExcludeGamePopupOpen = false;
            IsExcludeGameConfimrationPopup = false;
            base.OnShowView(previousViewModel);
        }

        public ICommand LaunchExcludeGameWindow => GetCommand("LaunchExcludeGameWindow", () =>
        {
            // A stored value of any other type is treated as an empty list rather than failing the
            // cast.
            var currentExcludedGames = ExcludedGames.CurrentValue as List<string> ?? new List<string>();
            // The picker receives the current exclusions before the popup opens; its close event
            // continues in OnCloseExclusionPopup.
            AddToExclusionListContext?.Initialize(_gameBoosterClient, currentExcludedGames);
            IsExcludeGamePopupOpen = true;
        });

        public ICommand RemoveGameFromExcludedGames => GetCommand<string>("RemoveGameFromExcludedGames", selectedGame =>
        {
            var currentList = ExcludedGames.CurrentValue as List<string> ?? new List<string>();
            // When CurrentValue is a List<string>, Remove changes the stored list itself; the
            // ToList copy then gives CurrentValue a new list instance.
            currentList.Remove(selectedGame);
            ExcludedGames.CurrentValue = currentList.ToList();
            CreateExcludedGamesList();
        });

        public ICommand AddAppToTamperList => GetCommand("AddAppToTamperList", () =>
        {
            var selectedFilePath = _openFileDialog.SelectFileWithExtension(TamperListFileExtensionType);
            var currentList = TamperBlackList.CurrentValue as List<string> ?? new List<string>();
            // The dialog returns null on cancel or on a non-.exe pick. That case, and a path that
            // is already listed, both leave the list untouched.
            if (selectedFilePath == null || currentList.Contains(selectedFilePath))
            {
                return;
            }
            
            // A copy is edited so this command does not mutate the stored list in place.
            var newList = currentList.ToList();
            newList.Add(selectedFilePath);
            TamperBlackList.CurrentValue = newList;

            // Passing true moves the newly added path to the top of the displayed list instead of
            // its sorted slot.
            CreateTamperAppsList(true);

            TelemetryService.GameBoosterGameListChanged(
                new TelemetryGameBoosterGameListChangedArgs()
                {
                    ListType = GameListType.whitelist,
                    ChangeSource = GameListChangeSource.settings,
                    ChangeType = GameListChangeType.manual,
                    Items = new List<string> { selectedFilePath },
                });
        });

        public ICommand RemoveAppFromTamperList => GetCommand<string>("RemoveAppFromTamperList", selectedApp =>
        {
            // Copies first, so the stored list stays unchanged until the new one is assigned.
            var currentList = (TamperBlackList.CurrentValue as List<string>)?.ToList() ?? new List<string>();
            currentList.Remove(selectedApp);
            TamperBlackList.CurrentValue = currentList;
            CreateTamperAppsList();
        });
        
        private void OnSettingChanged(object sender, PropertyChangedEventArgs args)
        {
            var settingItem = sender as SettingsItem;
            if (!_isInitialized || settingItem == null)
            {
                return;
            }

            // A change to any optimization option sets the overall switch: on when at least one
            // option is on, off when all are off. For example, options [off, on] make IsFeatureOn
            // true, and [off, off] make it false.
            if (OptimizationOptions.Any(item => item.Name == settingItem.Name))
            {
                IsFeatureOn.CurrentValue = !AreAllOptimizationsOff();
            }

            if (settingItem.Name == nameof(IsFeatureOn))
            {                
                // Turning the switch on reloads every option as a bool setting; turning it off
                // leaves the options as they are.
                if (true.Equals(IsFeatureOn.CurrentValue))
                {
                    OptimizationOptions.ForEach(item =>
                    {
                        item.ReloadSetting<bool>();
                    });
                }

                // Telemetry fires on every change of the overall switch, on or off, with an empty
                // game name because the flag is not per game.
                TelemetryService.GameBoosterOptimizationFlagChanged(
                    new TelemetryGameBoosterOptimizationFlagChangedArgs()
                    {
                        FlagSource = GameOptimizationFlagSource.settings,
                        FlagType = GameOptimizationFlagType.overall_feature,
                        FlagState = (bool)IsFeatureOn.CurrentValue ? GameOptimizationFlagState.on : GameOptimizationFlagState.off,
                        Game = string.Empty
                    });
            }
        }

        private void OnCloseExclusionPopup(object sender, ClosePopupEventArgs args)
        {
            IsExcludeGamePopupOpen = false;
            // Only the Add action moves on to the confirmation popup; any other action just closes
            // the picker.
            if (args.Action == PopupAction.Add)
            {
                IsExcludeGameConfimrationPopup = true;
            }
        }

        private void OnCloseConfimrationPopup(object sender, ClosePopupEventArgs args)
        {
            IsExcludeGameConfimrationPopup = false;
            // On confirm, every game still marked selected in the picker is added; any other
            // action changes nothing.
            if (args.Action == PopupAction.Add)
            {
                var selectedGames = AddToExclusionListContext.PlayedGames.AsEnumerable().Where(item => item.IsSelected)
                    .Select(item => item.GameInformation).ToList();
                AddToExclusionList(selectedGames);
            }
        }

        private void RegisterForPropertyChanges()
        {
            AddToExclusionListContext.ClosePopup += OnCloseExclusionPopup;
            AddOrCancelContext.ClosePopup += OnCloseConfimrationPopup;
        }

        private IEnumerable<string> GetBuiltInWhitelistedApps()
        {
            var builtInWhitelistedApps = _gameBoosterClient.GetBuiltInWhitelistedApps();
            // Any response other than Ok yields an empty list, so the page still shows the user's
            // own entries.
            return builtInWhitelistedApps.Response != EResponse.Ok ? new List<string>() : builtInWhitelistedApps.Apps.ToList();
        }

        private ObservableCollection<EditableListItemViewModel> GenerateEditableItemListViewModel(IList<string> editableItems,
            IList<string> nonEditableItems)
        {
            // Editable items come first, sorted by file name without directory or extension,
            // followed by non-editable items sorted the same way. For C:\x\b.exe and D:\a.exe the
            // editable order is a.exe, then b.exe. Union drops entries that
            // EditableListItemViewModel's equality treats as duplicates, keeping the first.
            var editableItemsViewModel = editableItems.Select(currentItem => new EditableListItemViewModel(currentItem)).OrderBy(currentItem => Path.GetFileNameWithoutExtension(currentItem.Item));
            var nonEditableItemsViewModel = nonEditableItems.Select(currentItem => new EditableListItemViewModel(currentItem)
            {
                IsEditable = false
            }).OrderBy(currentItem => Path.GetFileNameWithoutExtension(currentItem.Item));

            return new ObservableCollection<EditableListItemViewModel>(editableItemsViewModel.Union(nonEditableItemsViewModel));
        }

        private ObservableCollection<EditableListItemViewModel> GenerateEditableItemListViewModel(
            IList<string> editableItems)
        {
            return GenerateEditableItemListViewModel(editableItems, new List<string>());
        }

        private ObservableCollection<EditableListItemViewModel> MoveNewlyAddedItemToTop(
            IList<EditableListItemViewModel> newList, IList<EditableListItemViewModel> oldList)
        {
            // Except uses the default equality of EditableListItemViewModel to find items absent
            // from oldList. Each such item is moved to index 0 in turn, so with several new items
            // the last one processed ends up first.
            var newItems = newList.Except(oldList).ToList();
            foreach (var newItem in newItems)
            {
                var index = newList.IndexOf(newItem);
                if (index != -1)
                {
                    newList.RemoveAt(index);
                    newList.Insert(0, newItem);
                }
            }

            return new ObservableCollection<EditableListItemViewModel>(newList);
        }

        private void CreateExcludedGamesList(bool isItemAdded = false)
        {
            // Every excluded game is editable; this list has no built-in part.
            var blackList = ExcludedGames.CurrentValue as List<string> ?? new List<string>();
            var editableItemList = GenerateEditableItemListViewModel(blackList);
            if (isItemAdded)
            {
                editableItemList = MoveNewlyAddedItemToTop(
                    editableItemList, EditableExclusionList);
            }
            EditableExclusionList = editableItemList;
            RaisePropertyChanged(nameof(EditableExclusionList));
        }

        private void CreateTamperAppsList(bool isItemAdded = false)
        {
            // GetBuiltInWhitelistedApps returns a List<string> in both branches, so this cast
            // holds once OnShowView has run. Before that, the built-in part is empty.
            var builtinWhitelist = BuiltInWhiteListedApps as List<string> ?? new List<string>();
            var currentBlacklist = TamperBlackList.CurrentValue as List<string> ?? new List<string>();
            // The user's tamper entries are editable, and the built-in apps follow them as
            // read-only items.
            var editableItemList = GenerateEditableItemListViewModel(currentBlacklist, builtinWhitelist);
            if (isItemAdded)
            {
                editableItemList = MoveNewlyAddedItemToTop(
                    editableItemList, EditableTamperBlackList);
            }
            EditableTamperBlackList = editableItemList;
            RaisePropertyChanged(nameof(EditableTamperBlackList));
        }

        private bool AreAllOptimizationsOff()
        {
            var optimizationOptions = OptimizationOptions;
            // A null option list counts as not all off. An empty list counts as all off, because
            // All is true when there are no items.
            return optimizationOptions != null && optimizationOptions.All(item => !(bool)item.CurrentValue);
        }

        private void SaveSettings()
        {
            // The options, the switch, the tamper list and the excluded games are sent together
            // under the GameBooster group.
            var newSettings = OptimizationOptions.Select(item => new Setting(item.Name, item.CurrentValue)).ToList();
            newSettings.Add(new Setting(IsFeatureOn.Name, IsFeatureOn.CurrentValue));
            newSettings.Add(new Setting(TamperBlackList.Name, TamperBlackList.CurrentValue));
            newSettings.Add(new Setting(ExcludedGames.Name, ExcludedGames.CurrentValue));

            _settingsServiceClient.SetSettingsCollection(new SetSettingsCollectionArgs("GameBooster", newSettings, false));
        }

        private void AddToExclusionList(List<Game> selectedGames)
        {
            var blackList = ExcludedGames.CurrentValue as List<string> ?? new List<string>();
            // A new list is built so the stored one is not changed in place.
            var newList = new List<string> (blackList);

            selectedGames.ForEach(item => newList.Add(item.Path));

            ExcludedGames.CurrentValue = newList;
            // Passing true puts the games just added at the top of the display.
            CreateExcludedGamesList(true);

            // Telemetry lists the game names, while the stored list holds their paths.
            TelemetryService.GameBoosterGameListChanged(
                new TelemetryGameBoosterGameListChangedArgs()
            {
                ListType = GameListType.exclusionlist,
                ChangeSource = GameListChangeSource.settings,
                ChangeType = GameListChangeType.manual,
                Items = selectedGames.Select(gameInfo => gameInfo.Name).ToList()
            });
        }
    }
}
