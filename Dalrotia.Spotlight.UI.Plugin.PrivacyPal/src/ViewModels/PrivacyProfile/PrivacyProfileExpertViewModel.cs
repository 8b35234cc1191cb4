/*
 * A view model for a page where the user either picks a predefined privacy level or switches
 * single rules on and off, with each change sent to the privacy profile service right away.
 * OnShowView reads the current level and the available profiles, builds the preset list, selects a
 * starting preset and loads its rules into categories. Any manual toggle adds a Custom preset
 * entry. ApplyCommand commits the selection and marks the status or selector page busy until the
 * apply finishes. OnStartHidingView may ask whether to save unapplied changes before it clears the
 * lists and moves on.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    [Export]
    public class PrivacyProfileExpertViewModel : PrivacyViewModelBase
    {
        /// <summary>
        /// Set by CancelCommand so that leaving through Cancel never prompts to save; RealEnd
        /// resets it.
        /// </summary>
        private bool abortingExpertProfile;
        private readonly IPrivacyProfileServiceClient privacyProfileService;
        private readonly INavigationService navigationService;
        private readonly IMessageBox messageBox;
        private readonly PrivacyProfileViewModel privacyProfileViewModel;
        /// <summary>
        /// True exactly while a Custom entry sits in Presets; the SelectedPreset setter relies on
        /// this when it removes that entry.
        /// </summary>
        private bool profileChanged;
        /// <summary>
        /// While true, OnCheckedChanged ignores events, so checkbox updates made by LoadRules are
        /// not sent back to the service.
        /// </summary>
        private bool loadingRules;
        /// <summary>
        /// Level reported by the service when the page is shown; Unknown sends navigation,
        /// breadcrumbs and busy flags to the selector page, and any other value to the status page.
        /// </summary>
        private PrivacyLevel currentLevel;
        private List<BreadCrumbItem> _breadCrumbs;
        /// <summary>
        /// Set during this class's own page switches so a hiding callback raised meanwhile does not
        /// ask to save again.
        /// </summary>
        private bool hidingInProgress;

        public ICommand ApplyCommand
        {
            get
            {
                return GetCommand(
                    "ApplyCommand",
                    () =>
                    {
                        ApplyProfile();
                        NextPage();
                    },
                    () => SelectedPreset != -1 && Presets[SelectedPreset].Level != PrivacyLevel.Recommended && !(currentLevel == Presets.ElementAt(SelectedPreset).Level)
                );
            }
        }

        private void ApplyProfile()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "privacy_apply_custom" });
            currentLevel = Presets.ElementAt(SelectedPreset).Level;
            // Subscribes before calling Apply so that a completion reported later through the
            // event still reaches FinishApply.
            privacyProfileService.ApplyFinished += OnApplyFinished;
            var response = privacyProfileService.Apply(
                new PrivacyProfileApplyArgs
                {
                    Level = currentLevel,
                    Mode = PrivacyProfileMode.SpotlightUi
                });
            profileChanged = false;
            // Applying Default is treated as having no profile: currentLevel becomes Unknown, so
            // the busy flag, FinishApply and NextPage all target the selector page.
            if (currentLevel == PrivacyLevel.Default)
            {
                currentLevel = PrivacyLevel.Unknown;
                ViewModel.GetViewModel<PrivacyProfileSelectorViewModel>().IsBusy = true;
            }
            else
            {
                ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = true;
            }

            // On any other response the busy flag stays set until ApplyFinished fires.
            if (response.Response == EResponse.Success || response.Response == EResponse.NoChanges)
            {
                FinishApply();
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return GetCommand(
                    "CancelCommand",
                    () =>
                    {
                        abortingExpertProfile = true;
                        NextPage();
                    });
            }
        }

        public ICommand SwitchToRecommendedCommand
        {
            get
            {
                return GetCommand(
                    "SwitchToRecommendedCommand",
                    () =>
                    {
                        // OnStartHidingView skips NextPage when the target is the simple page, so
                        // the switch to the simple page is kept.
                        privacyProfileViewModel?.SetActivePage<PrivacyProfileSimpleViewModel>();
                    });
            }
        }

        /// <summary>
        /// -1 means no preset is selected; the setter stores such out-of-range values without
        /// loading rules.
        /// </summary>
        private int _selectedPreset = -1;
        private ObservableCollection<PrivacyGroupItem> _categories =
            new ObservableCollection<PrivacyGroupItem>();
        public ObservableCollection<PrivacyPresetItem> Presets { get; } = new ObservableCollection<PrivacyPresetItem>();

        /// <summary>
        /// Read only by OnShowView; Unknown is replaced there by Recommended, and the replacement
        /// stays for later showings.
        /// </summary>
        public PrivacyLevel LevelToPreset { private get; set; } = PrivacyLevel.Unknown;
        
        public PrivacyProfileExpertViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPrivacyProfileServiceClient privacyProfileService,
            INavigationService navigationService,
            IMessageBox messageBox,
            Spotlight.Common.ProductLabel.Interfaces.IProduct product) : base(telemetryService, translationManager, product)
        {
            this.privacyProfileService = privacyProfileService;
            this.navigationService = navigationService;
            this.messageBox = messageBox;

            // The parent page view model may be missing, so later calls on it mostly go through
            // null-conditional access and BreadCrumbProxyViewModel stays null.
            privacyProfileViewModel = ViewModel.GetViewModel<PrivacyProfileViewModel>();
            if (privacyProfileViewModel != null)
                BreadCrumbProxyViewModel = privacyProfileViewModel.ParentViewModel;
        }

        private void UpdateBreadCrumbNavigation()
        {
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The first crumb can be clicked only when the main menu is not in Full style;
                    // the second points to the selector or status page depending on currentLevel.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Full,
                    LocId = "MainMenuPrivacy",
                    ViewKey = privacyProfileViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    LocId = currentLevel == PrivacyLevel.Unknown ? "PrivacyProfileIntroTitle" : "PrivacyProfileStatusTitle",
                    ViewKey = currentLevel == PrivacyLevel.Unknown ? "PrivacyProfileSelector" : "PrivacyProfileStatus",
                    ProxyVm = privacyProfileViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "PrivacyProfileExpertTitle"
                }
            };
        }

        private void LoadRules(PrivacyLevel level)
        {
            loadingRules = true;
            var result = privacyProfileService.GetSettings(new PrivacyProfileGetSettingsArgs
            {
                Level = level,
                Mode = PrivacyProfileMode.SpotlightUi,
                SessionId = Process.GetCurrentProcess().SessionId
            });

            // Category handlers are detached first and attached again after all items are updated,
            // so each category ends up with exactly one subscription.
            if (Categories.Any())
            {
                foreach (var category in Categories)
                {
                    category.CheckedChanged -= OnCheckedChanged;
                }
            }

            foreach (var rule in result.Rules)
            {
                // Categories are matched by Category and items by Id text, so repeated loads reuse
                // existing items and only change their checked state.
                var itemCategory = Categories.FirstOrDefault(group => group.Category == rule.Category);
                if (itemCategory == null)
                {
                    itemCategory = new PrivacyGroupItem(rule.Category);
                    Categories.Add(itemCategory);
                }

                // The integer Id is stored as text; OnCheckedChanged converts it back with
                // Convert.ToInt32.
                var item = itemCategory.Items.FirstOrDefault(entry => entry.Id == rule.Id.ToString());
                if (item == null)
                {
                    item = new PrivacyItem {
                        Id = rule.Id.ToString(),
                        Category = rule.Category,
                        IsChecked = rule.IsEnabled,
                        TitleId = "PPW_Setting_Title_" + rule.Id,
                        DescriptionId = "PPW_Setting_Descr_" + rule.Id,
                        GroupItem = itemCategory
                    };
                    item.CheckedChanged += OnCheckedChanged;
                    itemCategory.Items.Add(item);
                }
                else
                {
                    // Removing the handler before adding it keeps a single subscription per item
                    // across reloads.
                    item.CheckedChanged -= OnCheckedChanged;
                    item.IsChecked = rule.IsEnabled;
                    item.CheckedChanged += OnCheckedChanged;
                }
            }
            foreach (var category in Categories)
            {
                category.CheckedChanged += OnCheckedChanged;
            }
            foreach (var category in Categories)
            {
                // Recomputes each group's state from its items while loadingRules is still true,
                // so any events it raises are ignored.
                category.UpdateChecked();
            }
            loadingRules = false;
        }

        private void NextPage()
        {
            // Marks the switch as self-initiated so OnStartHidingView does not treat it as the
            // user leaving with unsaved changes.
            hidingInProgress = true;
            if (currentLevel == PrivacyLevel.Unknown)
            {
                privacyProfileViewModel?.SetActivePage<PrivacyProfileSelectorViewModel>();
            }
            else
            {
                privacyProfileViewModel?.SetActivePage<PrivacyProfileStatusViewModel>();
            }
            hidingInProgress = false;
        }

        public override void OnShowView(object previousViewModel)
        {
            currentLevel = privacyProfileService.GetCurrentLevel().Level;
            UpdateBreadCrumbNavigation();
            var result = privacyProfileService.GetAvailableProfiles(new PrivacyProfileCheckArgs
            {
                SynchMode = false,
                SessionId = Process.GetCurrentProcess().SessionId
            });

            // Presets is expected to be empty here because RealEnd clears it on every hide.
            SelectedPreset = -1;
            foreach (var profile in result.Profiles)
            {
                Presets.Add(new PrivacyPresetItem {
                    Level = profile,
                    CaptionLocId = "PrivacyProfileLevel" + profile,
                    AutomationId = "AID_" + profile
                });
            }

            if (LevelToPreset == PrivacyLevel.Unknown)
            {
                LevelToPreset = PrivacyLevel.Recommended;
            }

            // Finds the index of LevelToPreset; e.g. profiles [Recommended, Strict] with Strict
            // gives 1, and setting it reloads rules and synchronizes that level.
            var i = 0;
            foreach (var preset in Presets)
            {
                if (preset.Level == LevelToPreset)
                {
                    SelectedPreset = i;
                    break;
                }
                i++;
            }

            // Loads the rules again, which also covers the case where the level is not in the list
            // and SelectedPreset stays -1.
            LoadRules(LevelToPreset);
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Prompts only when the hide was not started by this class or by Cancel and Apply
            // would be enabled, meaning a selection that has not been applied.
            var askUserToSave = !hidingInProgress && !abortingExpertProfile && ApplyCommand.CanExecute(null);
            // A null target counts as staying; any target whose type name lacks the
            // "PrivacyProfile" prefix counts as leaving the tool.
            var isLeavingTool = newViewModel != null && !newViewModel.GetType().Name.StartsWith("PrivacyProfile");
            hidingInProgress = true;
            if (askUserToSave)
            {
                // wait for user input
                if (isLeavingTool)
                {
                    // Stops the parent from leaving while the dialog is open; RealEnd navigates to
                    // the tiles page after the answer instead.
                    privacyProfileViewModel.LeaveOnHiding = false;
                }

                // RealEnd runs after either answer, with Yes applying the profile first.
                messageBox.Show(MessageBoxDialog.YesNo,
                    Translation.Translate("PrivacyProfileApplyChangesConfirmation"),
                    onClose: (res =>
                    {
                        if (res.Result == ModalDialogResult.Yes)
                        {
                            ApplyProfile();
                        }
                        RealEnd();
                    })
                );
            }
            else
            {
                RealEnd();
            }

            // Shared end of both paths; clearing Presets and Categories lets OnShowView rebuild
            // them, and resetting profileChanged keeps it consistent with the emptied Presets.
            void RealEnd()
            {
                Presets.Clear();
                Categories.Clear();
                profileChanged = false;
                base.OnStartHidingView(newViewModel);
                // After a prompt, moves to the selector or status page unless the user was heading
                // to the simple page.
                if (askUserToSave && !(newViewModel is PrivacyProfileSimpleViewModel))
                {
                    NextPage();
                }

                abortingExpertProfile = false;
                // Performs the navigation to the tiles page that was held back before the dialog.
                if (askUserToSave && isLeavingTool)
                {
                    navigationService.NavigateTo<PrivacyTilesViewModel>();
                }
                hidingInProgress = false;
            }
        }

        /// <summary>
        /// Handles the first real user change by adding and selecting a Custom preset, then pushes
        /// the change itself to the service.
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (loadingRules)
            {
                return;
            }
               
            if (!profileChanged)
            {
                Presets.Add(new PrivacyPresetItem {
                    Level = PrivacyLevel.Custom,
                    CaptionLocId = "PrivacyProfileLevel" + PrivacyLevel.Custom,
                    AutomationId = "AID_" + PrivacyLevel.Custom
                });
                // Selecting the Custom entry goes through the setter, which skips LoadRules for
                // Custom, so the user's toggles stay in place.
                SelectedPreset = Presets.Count - 1;
                profileChanged = true;
            }

            if (sender is PrivacyItem item)
            {
                privacyProfileService.Synchronize(
                    new PrivacyProfileSynchArgs
                    {
                        Id = Convert.ToInt32(item.Id),
                        IsEnabled = item.IsChecked,
                        Mode = PrivacyProfileMode.SpotlightUi
                    });
            }

            if (sender is PrivacyGroupItem category)
            {
                // A null IsChecked means a mixed group state, which has no single value to
                // synchronize.
                if (category.IsChecked.HasValue)
                {
                    privacyProfileService.Synchronize(
                        new PrivacyProfileSynchArgs
                        {
                            Category = category.Category,
                            IsEnabled = category.IsChecked.Value,
                            Mode = PrivacyProfileMode.SpotlightUi
                        });
                }
            }
        }

        private void OnApplyFinished(object sender, DefaultArgs e)
        {
            FinishApply();
        }

        /// <summary>
        /// Detaching here makes sure a single apply updates the busy flag once, whether it
        /// completed at once or through the event.
        /// </summary>
        private void FinishApply()
        {
            // cleanup
            privacyProfileService.ApplyFinished -= OnApplyFinished;
            // Uses currentLevel after ApplyProfile's Default-to-Unknown mapping, so it clears the
            // same page's busy flag that ApplyProfile set.
            if (currentLevel == PrivacyLevel.Unknown)
            {
                ViewModel.GetViewModel<PrivacyProfileSelectorViewModel>().IsBusy = false;
            }
            else
            {
                ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = false;
            }
        }

        public ObservableCollection<PrivacyGroupItem> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                RaisePropertyChanged("Categories");
            }
        }

        public int SelectedPreset
        {
            get { return _selectedPreset; }
            set
            {
                // Out-of-range values, including -1, are only stored and then trigger a refresh of
                // ApplyCommand.
                if (value >= 0 && value < Presets.Count)
                {
                    var level = Presets.ElementAt(value).Level;
                    if (level != PrivacyLevel.Custom)
                    {
                        if (profileChanged)
                        {
                            // on transition away from custom level remove its preset item
                            profileChanged = false;
                            // profileChanged guarantees a Custom entry exists, so First finds one
                            // here.
                            Presets.Remove(Presets.First(item => item.Level == PrivacyLevel.Custom));
                        }

                        // Choosing a predefined level replaces the displayed rules and
                        // synchronizes the whole level with the service.
                        LoadRules(level);
                        privacyProfileService.Synchronize(
                            new PrivacyProfileSynchArgs
                            {
                                Level = level,
                                Mode = PrivacyProfileMode.SpotlightUi
                            });
                    }
                }
                _selectedPreset = value;
                RaisePropertyChanged("SelectedPreset");
                // Updates the Apply button state, since its condition depends on the selected
                // preset.
                ApplyCommand.UpdateCommand();
            }
        }

        /// <summary>
        /// Parent of the page view model, taken in the constructor; stays null when no parent page
        /// exists.
        /// </summary>
        public object BreadCrumbProxyViewModel { get; }
        public List<BreadCrumbItem> BreadCrumbItems
        {
            get { return _breadCrumbs; }
            set
            {
                _breadCrumbs = value;
                RaisePropertyChanged("BreadCrumbItems");
            }
        }
    }
}
