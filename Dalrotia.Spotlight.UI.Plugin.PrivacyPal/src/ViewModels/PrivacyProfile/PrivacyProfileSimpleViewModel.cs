/*
 * Presents the recommended privacy profile as a simple page: three translated advantage entries, a
 * breadcrumb trail, and commands to apply the profile, cancel, or open the expert page. Applying
 * marks the status page busy and subscribes to the service's ApplyFinished event before calling
 * Apply. Either that event or an immediate Failed or Cancelled response runs FinishApply, which
 * unsubscribes and clears the busy flag. When the page starts hiding while applying would still
 * change the mode, the user is asked whether to apply, and the base hide is deferred until the
 * dialog closes. Two flags, _confirmOnLeave and _hidingInProgress, decide whether a hide prompts
 * at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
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
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    [Export]
    public class PrivacyProfileSimpleViewModel : PrivacyViewModelBase
    {
        private readonly IPrivacyProfileServiceClient _privacyProfileService;
        private readonly IMessageBox _messageBox;
        private readonly PrivacyProfileViewModel _privacyProfileViewModel;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Armed in OnShowView and cleared by the cancel, expert and apply commands and after each
        /// finalized hide, so leaving through those commands never prompts.
        /// </summary>
        private bool _confirmOnLeave;
        /// <summary>
        /// True while a hide is being finalized or NextPage is switching pages; OnStartHidingView
        /// checks it so a hide that starts during that time does not prompt a second time.
        /// </summary>
        private bool _hidingInProgress;

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public object BreadCrumbProxyViewModel { get; private set; }

        public List<object> Items
        {
            get
            {
                // Each read builds a fresh list of three entries, and each entry's constructor
                // adds its own LanguageChanged handler.
                return new List<object>
                {
                    new AdvantageEntry()
                    {
                        TitleLocId = "PrivacyProfileSimpleAdvantage1Title",
                        DescriptionLocId =  "PrivacyProfileSimpleAdvantage1Description"
                    },
                    new AdvantageEntry()
                    {
                        TitleLocId = "PrivacyProfileSimpleAdvantage2Title",
                        DescriptionLocId =  "PrivacyProfileSimpleAdvantage2Description"
                    },
                    new AdvantageEntry()
                    {
                        TitleLocId = "PrivacyProfileSimpleAdvantage3Title",
                        DescriptionLocId =  "PrivacyProfileSimpleAdvantage3Description"
                    }
                };
            }
        }

        [ImportingConstructor]
        public PrivacyProfileSimpleViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IPrivacyProfileServiceClient privacyProfileService,
            IMessageBox msgBox,
            PrivacyProfileViewModel privacyProfileViewModel,
            INavigationService navigationService,
            IProduct product) : base(telemetryService, translator, product)
        {
            _privacyProfileService = privacyProfileService;
            _messageBox = msgBox;
            _privacyProfileViewModel = privacyProfileViewModel;
            _navigationService = navigationService;

            // The middle breadcrumb depends on the level read here at construction; the shown code
            // does not rebuild the trail later.
            InitBreadCrumbNavigation(_privacyProfileService.GetCurrentLevel());
        }

        public override void OnShowView(object previousViewModel)
        {
            // Re-arms the leave prompt on every show and refreshes the apply command, whose
            // enabled state depends on the service's current mode.
            _confirmOnLeave = true;
            ApplyCommand.UpdateCommand();
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Prompts only when no hide is already running, the prompt is armed, and the current
            // mode is not Recommended, which is the apply command's CanExecute rule.
            var askUserToSave = !_hidingInProgress && _confirmOnLeave && ApplyCommand.CanExecute(null);
            // A null target counts as staying; any target whose type name lacks the
            // "PrivacyProfile" prefix counts as leaving the tool.
            var isLeavingTool = newViewModel != null && !newViewModel.GetType().Name.StartsWith("PrivacyProfile");

            // Set before the dialog opens, so a hide that starts while the dialog is showing goes
            // straight to FinalizeHiding without prompting.
            _hidingInProgress = true;
            if (askUserToSave)
            {
                // Clears LeaveOnHiding on the parent profile view model; in this case the move to
                // the privacy tiles is done later by FinalizeHiding.
                if (isLeavingTool)
                    _privacyProfileViewModel.LeaveOnHiding = false;

                _messageBox.Show(MessageBoxDialog.YesNo, 
                                    Translation.Translate("PrivacyProfileApplySelectedConfirmation"), 
                                    null, res =>
                {
                    // Only Yes applies the recommended profile; both answers then finish the hide.
                    if (res.Result == ModalDialogResult.Yes)
                        ApplyProfile();

                    FinalizeHiding();
                });
            }
            else
            {
                FinalizeHiding();
            }

            // Runs the base hide, then, only if a prompt was shown, returns the profile host to
            // the selector or status page unless the target is the expert page. When leaving the
            // tool it also navigates to the privacy tiles.
            void FinalizeHiding()
            {
                base.OnStartHidingView(newViewModel);

                if (askUserToSave && !(newViewModel is PrivacyProfileExpertViewModel))
                    NextPage();

                _confirmOnLeave = false;

                if (askUserToSave && isLeavingTool)
                {
                    _navigationService.NavigateTo<PrivacyTilesViewModel>();
                }

                // Cleared on every path; NextPage also sets and clears the flag around its own
                // page switch.
                _hidingInProgress = false;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return GetCommand("CancelCommand", () =>
                {
                    // Disarms the prompt first, so the page switch inside NextPage leaves without
                    // asking.
                    _confirmOnLeave = false;
                    NextPage();
                });
            }
        }

        #region private methods

        /// <summary>
        /// Builds a three-level trail: Privacy main menu, then selector or status, then this page.
        /// The first level can be navigated to only when the menu style is not TilesInBoard, and
        /// the last level can never be navigated to.
        /// </summary>
        private void InitBreadCrumbNavigation(PrivacyProfileGetCurrentLevelResponse result)
        {
            BreadCrumbProxyViewModel = _privacyProfileViewModel?.ParentViewModel;

            BreadCrumbItems = new List<BreadCrumbItem>()
            {
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.TilesInBoard,
                    LocId = "MainMenuPrivacy",
                    ViewKey = _privacyProfileViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    LocId = result.Level == PrivacyLevel.Undefined ? "PrivacyProfileIntroTitle" : "PrivacyProfileStatusTitle" ,
                    ViewKey = result.Level == PrivacyLevel.Undefined ? "PrivacyProfileSelector" : "PrivacyProfileStatus",
                    ProxyVm = _privacyProfileViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "PrivacyProfileSimpleTitle",
                    ViewKey = "PrivacyProfileSimple"
                }

            };
        }

        /// <summary>
        /// Reads the level again at call time: Undefined sends the host to the selector page, any
        /// other level to the status page.
        /// </summary>
        private void NextPage()
        {
            _hidingInProgress = true;

            if(_privacyProfileService.GetCurrentLevel().Level == PrivacyLevel.Undefined)
            {
                _privacyProfileViewModel?.SetActivePage<PrivacyProfileSelectorViewModel>();
            }
            else
            {
                _privacyProfileViewModel?.SetActivePage<PrivacyProfileStatusViewModel>();
            }

            _hidingInProgress = false;
        }

        public ICommand ExpertCommand
        {
            get
            {
                return GetCommand("ExpertCommand", () =>
                {
                    // Disarms the prompt so moving to the expert page does not ask to apply.
                    _confirmOnLeave = false;
                    _privacyProfileViewModel?.SetActivePage<PrivacyProfileExpertViewModel>();
                });
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                // Applies, then disarms the prompt before switching to the status page. The
                // command is enabled only while the current mode is not Recommended.
                return GetCommand("ApplyCommand", () =>
                {
                    ApplyProfile();
                    _confirmOnLeave = false;
                    _privacyProfileViewModel?.SetActivePage<PrivacyProfileStatusViewModel>();
                },
                () => _privacyProfileService.GetCurrentLevel().Mode != PrivacyProfileMode.Recommended);
            }
        }

        private void ApplyProfile()
        {
            // Records a telemetry click, then marks the status page busy before subscribing and
            // calling Apply, so the completion event cannot be missed.
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
            {
                ButtonName = "privacy_apply_recommended"
            });
            ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = true;
            _privacyProfileService.ApplyFinished += OnApplyFinished;
            var applyRes = _privacyProfileService.Apply(new PrivacyProfileApplyArgs
            {
                Level = PrivacyLevel.Recommended,
                Mode = PrivacyProfileMode.Recommended
            });

            // Presets the expert page to Recommended whatever the apply result is.
            ViewModel.GetViewModel<PrivacyProfileExpertViewModel>().LevelToPreset = PrivacyLevel.Recommended;

            // Failed or Cancelled finish at once; any other response leaves the status page busy
            // until ApplyFinished is raised.
            if (applyRes.Response == EResponse.Failed ||
                applyRes.Response == EResponse.Cancelled)
            {
                FinishApply();
            }
        }

        /// <summary>
        /// Undoes the subscription and busy flag set by ApplyProfile; called once per apply, either
        /// from the event or after an immediate failure.
        /// </summary>
        private void FinishApply()
        {
            _privacyProfileService.ApplyFinished -= OnApplyFinished;
            ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = false;
        }

        private void OnApplyFinished(object sender, DefaultArgs e)
        {
            FinishApply();
        }
        #endregion

        /// <summary>
        /// Holds two localization keys; Title and Description translate on every read, and a
        /// language change raises PropertyChanged for both so bindings read them again.
        /// </summary>
        internal class AdvantageEntry : INotifyPropertyChanged
        {
            public string TitleLocId { get; set; }

            public string DescriptionLocId { get; set; }

            public string Title
            {
                get { return TranslationManager.Instance.Translate(TitleLocId); }
            }

            public string Description
            {
                get { return TranslationManager.Instance.Translate(DescriptionLocId); }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public AdvantageEntry()
            {
                // The lambda captures this entry, so the TranslationManager singleton holds a
                // reference to it through the event.
                TranslationManager.Instance.LanguageChanged += (sender, args) =>
                {
                    FirePropertyChanged("Title");
                    FirePropertyChanged("Description");
                };
            }

            /// <summary>
            /// Callers here pass the property names explicitly, so the CallerMemberName default is
            /// not used.
            /// </summary>
            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
