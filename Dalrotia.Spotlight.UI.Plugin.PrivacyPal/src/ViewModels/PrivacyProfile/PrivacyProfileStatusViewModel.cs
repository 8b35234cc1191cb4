/*
 * Shows the state of the current privacy profile through a status banner, a breadcrumb trail and
 * navigation commands. UpdateView reads mode, restart flag and broken rule count from the service
 * into fields, and every display property is derived from those fields. The banner is a warning
 * when rules are broken or a restart is needed, and its command restarts, opens the reapply page,
 * or reapplies the recommended profile in place. Reverting to defaults and reapplying both
 * subscribe to ApplyFinished and end in FinishApply. FinishApply clears the busy and warning state
 * at once, then reads the service again two seconds later on a thread-pool thread.
 */
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    [Export]
    public class PrivacyProfileStatusViewModel : PrivacyViewModelBase
    {
        private readonly IPrivacyProfileServiceClient _privacyProfileService;
        private readonly IMessageBox _messageBox;
        private readonly ISystemRestartService _systemRestartService;
        private readonly PrivacyProfileViewModel _privacyProfileViewModel;
        private readonly INavigationService _navigationService;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Set through IsBusy, which refreshes from the service, or directly by FinishApply, which
        /// does not.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// These three fields are cached from the last UpdateView; FinishApply resets the count and
        /// restart flag until the delayed refresh reads them again.
        /// </summary>
        private bool _isRestartNeeded;
        private int _brokenRulesCount;
        private PrivacyProfileMode _mode;

        public ICommand BackCommand
        {
            get
            { 
               return GetCommand("BackCommand", () =>
               {
                   _navigationService.NavigateTo<PrivacyTilesViewModel>();
               });
            }
        }

        public ICommand SwitchToCommand
        {
            get
            {
                return GetCommand("SwitchToCommand", () =>
                {
                    // Custom mode opens the simple page; any other mode opens the expert page
                    // preset to Recommended. These are the same branches SwitchToText uses for its
                    // label.
                    if(_mode == PrivacyProfileMode.Custom)
                    {
                        _privacyProfileViewModel?.SetActivePage<PrivacyProfileSimpleViewModel>();
                    }
                    else
                    {
                        ViewModel.GetViewModel<PrivacyProfileExpertViewModel>().LevelToPreset = PrivacyLevel.Recommended;
                        _privacyProfileViewModel?.SetActivePage<PrivacyProfileExpertViewModel>();
                    }
                });
            }
        }

        public ICommand OpenExpertCommand
        {
            get
            {
                return GetCommand("OpenExpertCommand", () =>
                {
                    // Unlike SwitchToCommand, this opens the expert page with no preset level.
                    ViewModel.GetViewModel<PrivacyProfileExpertViewModel>().LevelToPreset = PrivacyLevel.None;
                    _privacyProfileViewModel?.SetActivePage<PrivacyProfileExpertViewModel>();
                });
            }
        }

        public ICommand RevertDefaultsCommand
        {
            get
            {
                return GetCommand("RevertDefaultsCommand", () =>
                {
                    // Asks first; OnConfirmationClose runs the revert only on Yes.
                    _messageBox.Show(MessageBoxDialog.YesNo, 
                        Translation.Translate("PrivacyProfileConfirmRevert"), null, OnConfirmationClose);
                });
            }
        }

        public ICommand BannerCommand
        {
            get
            {
                // The command is chosen when the getter runs; without a warning it is null, so a
                // bound button has no command. RaiseAllPropertiesChanged makes bindings read it
                // again.
                if (IsWarningBanner)
                {
                    return GetCommand("BannerCommand", () =>
                    {
                        // Restart only when a restart is needed and no rules are broken. Example:
                        // a restart is needed and 2 rules are broken, so the else branch runs.
                        if(IsRestartNeeded && _brokenRulesCount == 0)
                        {
                            _systemRestartService.Restart();
                        }
                        else 
                        {
                            // Custom mode opens the reapply page; otherwise the recommended
                            // profile is reapplied here.
                            if (_mode == PrivacyProfileMode.Custom)
                            {
                                _privacyProfileViewModel?.SetActivePage<PrivacyProfileReapplyViewModel>();
                            }
                            else
                            {
                                // Setting IsBusy also runs UpdateView before the apply starts.
                                IsBusy = true;
                                _privacyProfileService.ApplyFinished += OnApplyFinished;
                                var applyRes = _privacyProfileService.Apply(new PrivacyProfileApplyArgs
                                {
                                    Level = PrivacyLevel.Recommended,
                                    Mode = PrivacyProfileMode.Recommended
                                });

                                // Failed or Cancelled finish at once; otherwise FinishApply waits
                                // for ApplyFinished.
                                if (applyRes.Response == EResponse.Failed ||
                                    applyRes.Response == EResponse.Cancelled)
                                {
                                    FinishApply();
                                }
                            }
                        }
                    });
                }
                else return null;
            }
        }

        public object BreadCrumbProxyViewModel { get; private set; }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        [ImportingConstructor]
        public PrivacyProfileStatusViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPrivacyProfileServiceClient privacyProfileService,
            IMessageBox messageBox,
            ISystemRestartService systemRestartService,
            PrivacyProfileViewModel privacyProfileViewModel,
            INavigationService navigationService,
            IProduct product,
            ITaskRunner taskRunner) :
            base(telemetryService, translationManager, product)
        {
            _privacyProfileService = privacyProfileService;
            _messageBox = messageBox;
            _systemRestartService = systemRestartService;
            _privacyProfileViewModel = privacyProfileViewModel;
            _navigationService = navigationService;
            _taskRunner = taskRunner;
            InitBreadCrumbNavigation();
        }

        #region private methods

        /// <summary>
        /// Two-level trail: Privacy main menu, which is navigable unless the menu style is
        /// TilesInBoard, then this status page, which is not navigable.
        /// </summary>
        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _privacyProfileViewModel?.ParentViewModel;

            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.TilesInBoard,
                    LocId = "MainMenuPrivacy",
                    ViewKey = _privacyProfileViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "PrivacyProfileStatusTitle",
                    ViewKey = "PrivacyProfileStatus"
                }
            };
        }

        /// <summary>
        /// Reads the current level and copies its mode, restart flag and broken rule count into the
        /// fields the properties read.
        /// </summary>
        private void UpdateView()
        {
            var statusResponse = _privacyProfileService.GetCurrentLevel();
            _mode = statusResponse.Mode;
            _isRestartNeeded = statusResponse.RestartNeeded;
            _brokenRulesCount = statusResponse.BrokenRulesCount;
            if (_isRestartNeeded)
            {
                // Only ever sets the intro page's restart banner; this method never clears it.
                ViewModel.GetViewModel<PrivacyProfileIntroViewModel>().ShowRestartBanner = true;
            }
            // Lets bindings re-read every derived property, BannerCommand included.
            RaiseAllPropertiesChanged();
        }

        public override void OnShowView(object previousViewModel)
        {
            // While an apply is running the cached state is kept; FinishApply refreshes it later.
            if (!IsBusy)
                UpdateView();

            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// On Yes, applies the Default level in the current mode and marks the selector page busy,
        /// not this one. It switches to the intro page straight away without waiting for the apply
        /// to complete.
        /// </summary>
        private void OnConfirmationClose(ModalDialogResultEventArgs obj)
        {
            if (obj.Result == ModalDialogResult.Yes)
            {
                ViewModel.GetViewModel<PrivacyProfileSelectorViewModel>().IsBusy = true;
                _privacyProfileService.ApplyFinished += OnApplyFinished;
                var applyRes = _privacyProfileService.Apply(new PrivacyProfileApplyArgs
                {
                    Level = PrivacyLevel.Default,
                    Mode = _mode
                });

                if (applyRes.Response == EResponse.Failed ||
                    applyRes.Response == EResponse.Cancelled)
                {
                    FinishApply();
                }

                _privacyProfileViewModel?.SetActivePage<PrivacyProfileIntroViewModel>();
            }
        }

        /// <summary>
        /// Unsubscribes, clears the selector page's busy flag and this page's own, and resets the
        /// warning state before raising property changes.
        /// </summary>
        private void FinishApply()
        {
            _privacyProfileService.ApplyFinished -= OnApplyFinished;
            ViewModel.GetViewModel<PrivacyProfileSelectorViewModel>().IsBusy = false;
            // Writes the field rather than IsBusy, so UpdateView is not run before the resets
            // below.
            _isBusy = false;
            _brokenRulesCount = 0;
            _isRestartNeeded = false;
            RaiseAllPropertiesChanged();

            // After a two-second delay the state is read from the service again; UpdateView then
            // runs and raises its changes on the thread-pool thread.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                await _taskRunner.Delay(TimeSpan.FromSeconds(2), CancellationToken.None);
                UpdateView();
            });
        }

        private void OnApplyFinished(object sender, DefaultArgs e)
        {
            FinishApply();
        }

        #endregion

        #region public properties

        public string CurrentProfileText
        {
            // Recommended mode shows the recommended label; Custom or any other mode shows the
            // custom label.
            get { return Translation.Translate(_mode == PrivacyProfileMode.Recommended ? "PrivacyProfileLevelRecommended" : "PrivacyProfileLevelCustom"); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            // Every set reads the service again, even when the value is unchanged.
            set { _isBusy = value; UpdateView(); }
        }

        public bool ShowInfoBanner
        {
            get { return !IsBusy; }
        }

        public bool IsWarningBanner
        {
            // Example: a count of 0 with a restart needed is still a warning; a count of 0 with no
            // restart is safe.
            get { return _brokenRulesCount > 0 || _isRestartNeeded; }
        }

        public StatusBarStyle StatusBarStyle
        {
            get
            { 
                return IsWarningBanner ? StatusBarStyle.Error : StatusBarStyle.Safe;
            }
        }

        public bool IsRestartNeeded
        {
            get { return _isRestartNeeded; }
            set
            {
                _isRestartNeeded = value;
                // Raises changes for all properties, because the banner text, style and command
                // all depend on this flag.
                RaiseAllPropertiesChanged();
            }
        }

        public string InfoBannerMessageText
        {
            get
            {
                // Example: Custom mode with 3 broken rules formats the "Ex" text with 3;
                // Recommended mode uses the fixed text with no count.
                if (_brokenRulesCount > 0)
                {
                    if (_mode == PrivacyProfileMode.Recommended)
                    {
                        return Translation.Translate("InfoBannerPrivacyProfileChanged");
                    }
                    else
                    {
                        return  string.Format(Translation.Translate("InfoBannerPrivacyProfileChangedEx"), _brokenRulesCount);
                    }
                }
                else return Translation.Translate(IsRestartNeeded ? "InfoBannerPrivacyRestartMessage" : "InfoBannerPrivacyOk");
            }
        }

        public string InfoBannerButtonText
        {
            get
            {
                // With no broken rules the restart label is returned even when no restart is
                // needed; in that state BannerCommand is null.
                if (_brokenRulesCount > 0)
                {
                    if (_mode == PrivacyProfileMode.Recommended)
                    {
                        return Translation.Translate("InfoBannerPrivacyProfileReapply");
                    }
                    else
                    {
                        return Translation.Translate("InfoBannerPrivacyProfileFix");
                    }
                }
                else return Translation.Translate("InfoBannerRestartNow");
            }
        }

        public string SwitchToText
        {
            get
            {
                // Recommended offers switching to custom; every other mode offers switching to
                // recommended.
                return _mode == PrivacyProfileMode.Recommended ?  Translation.Translate("PrivacyProfileSwitchToCustom") : Translation.Translate("PrivacyProfileSwitchToRecommended");
            }
        }

        public bool IsExpertMode
        {
            get { return _mode == PrivacyProfileMode.Custom; }
        }

        /// <summary>
        /// Builds a new list on each read from the same three description keys the simple page's
        /// advantage entries use.
        /// </summary>
        public List<string> RecommendedProfileTooltip => new List<string>
            {
                Translation.Translate("PrivacyProfileSimpleAdvantage1Description"),
                Translation.Translate("PrivacyProfileSimpleAdvantage2Description"),
                Translation.Translate("PrivacyProfileSimpleAdvantage3Description")
            };

        #endregion
    }
}
