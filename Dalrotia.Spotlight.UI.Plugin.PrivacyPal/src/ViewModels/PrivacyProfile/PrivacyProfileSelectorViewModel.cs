/*
 * Page for choosing how to set up the privacy profile: a recommended (simple) setup or a custom
 * (expert) setup, along with a back command and a warning banner. When shown and not busy,
 * UpdateView reads the current level to get the restart-needed flag and the broken-rule count,
 * sets StatusBarCommand to RestartCommand when a restart is needed, and raises change
 * notifications for all properties. Navigation runs through the shared PrivacyProfileViewModel.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;

// ReSharper disable ArrangeThisQualifier

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile {
	[Export]
	public partial class PrivacyProfileSelectorViewModel : UI.ViewModels.ViewModels.Pages.Privacy.PrivacyViewModelBase {
		public ICommand BackCommand {
			get {
				return GetCommand(nameof(BackCommand), () => {
					// The level is fetched when the button is clicked: Unknown leads to the intro
					// page, any other level to the status page.
					if (this._privacyProfileService.GetCurrentLevel().Level == PrivacyLevel.Unknown) {
						this._privacyProfileViewModel?.SetActivePage<PrivacyProfileIntroViewModel>();
					} else {
						this._privacyProfileViewModel?.SetActivePage<PrivacyProfileStatusViewModel>();
					}
				});
			}
		}

		public ICommand OpenSimpleCommand {
			get {
				return GetCommand(nameof(OpenSimpleCommand), () => {
					// The telemetry click is recorded before navigating.
					this.TelemetryService.ButtonClick(new TelemetryButtonClickArgs() { ButtonName = "privacy_recommended" });
					this._privacyProfileViewModel?.SetActivePage<PrivacyProfileSimpleViewModel>();
				});
			}
		}

		public ICommand OpenExpertCommand {
			get {
				return GetCommand(nameof(OpenExpertCommand), () => {
					this.TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "privacy_custom" });
					// The expert view model gets High as LevelToPreset before it becomes the
					// active page.
					UI.Common.ViewModels.ViewModel.GetViewModel<PrivacyProfileExpertViewModel>().LevelToPreset = PrivacyLevel.High;
					this._privacyProfileViewModel?.SetActivePage<PrivacyProfileExpertViewModel>();
				});
			}
		}

		/// <summary>
		/// Holds RestartCommand while a restart is needed and null otherwise; it is set by
		/// UpdateView and by the IsRestartNeeded setter.
		/// </summary>
		private System.Windows.Input.ICommand _statusBarCommand;

		public ICommand StatusBarCommand {
			get {
				return this._statusBarCommand;
			}
			set {
				this._statusBarCommand = value;
				RaisePropertyChanged(nameof(StatusBarCommand));
			}
		}

		private readonly IPrivacyProfileServiceClient _privacyProfileService;
		private readonly ISystemRestartService _systemRestartService;
		private readonly PrivacyProfileViewModel _privacyProfileViewModel;
		public object BreadCrumbProxyViewModel { get; private set; }
		public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
		/// <summary>
		/// While true, OnShowView skips UpdateView and keeps the earlier state.
		/// </summary>
		private bool _isBusy;
		private bool _isRestartNeeded;
		private int _brokenRulesCount;

		public bool IsBusy {
			get {
				return this._isBusy;
			}
			set {
				this._isBusy = value;
				RaisePropertyChanged(nameof(IsBusy));
			}
		}

		/// <summary>
		/// True when there is at least one broken rule or a restart is needed. It raises no change
		/// notification of its own and is refreshed by RaiseAllPropertiesChanged in UpdateView.
		/// </summary>
		public bool ShowWarningBanner {
			get {
				return this._brokenRulesCount > 0 || this._isRestartNeeded;
			}
		}

		[ImportingConstructor]
		public PrivacyProfileSelectorViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager,
			IPrivacyProfileServiceClient privacyProfileService,
			ISystemRestartService systemRestartService, PrivacyProfileViewModel privacyProfileViewModel, IProduct product)
			: base(telemetryService, translationManager, product) {
			this._privacyProfileService = privacyProfileService;
			this._systemRestartService = systemRestartService;
			this._privacyProfileViewModel = privacyProfileViewModel;
			this.InitBreadCrumbNavigation();
			LanguageDependentProperties.Add(nameof(InfoBannerText));
		}

		/// <summary>
		/// Two levels: the privacy main menu, which is navigable unless the menu style is Tile, and
		/// the intro title, which is not navigable.
		/// </summary>
		private void InitBreadCrumbNavigation() {
			this.BreadCrumbProxyViewModel = _privacyProfileViewModel?.ParentViewModel;
			this.BreadCrumbItems = new List<BreadCrumbItem> {
				new BreadCrumbItem(null) {
					//Tile
					CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Tile,
					LocId = /*translation*/ "MainMenuPrivacy",
					ViewKey = _privacyProfileViewModel?.ParentDefaultViewKey
				},
				new BreadCrumbItem(null) {
					CanNavigateTo = false,
					LocId = /*translation*/ "PrivacyProfileIntroTitle",
					ViewKey = "PrivacyProfileIntro"
				}
			};
		}

		/// <summary>
		/// Writes the fields directly rather than through the IsRestartNeeded setter, keeps
		/// StatusBarCommand in step by hand, and then notifies for every property at once.
		/// </summary>
		private void UpdateView() {
			var response = this._privacyProfileService.GetCurrentLevel();
			this._isRestartNeeded = response.RestartNeeded;
			this.StatusBarCommand = this._isRestartNeeded ? RestartCommand : null;
			this._brokenRulesCount = response.BrokenRulesCount;
			RaiseAllPropertiesChanged();
		}

		public override void OnShowView(object previousViewModel) {
			if (!this.IsBusy) {
				UpdateView();
			}
			base.OnShowView(previousViewModel);
		}

		public bool IsRestartNeeded {
			get {
				return this._isRestartNeeded;
			}
			set {
				this._isRestartNeeded = value;
				// Keeps StatusBarCommand in step with the flag, as UpdateView does.
				this.StatusBarCommand = value ? RestartCommand : null;
				RaisePropertyChanged(nameof(IsRestartNeeded));
			}
		}

		public string InfoBannerText {
			get {
				// The restart message takes priority; otherwise the improve-privacy text is shown.
				// The constructor registers this property as language-dependent.
				if (this.IsRestartNeeded) {
					return this.Translation.Translate("InfoBannerPrivacyRestartMessage");
				} else {
					return this.Translation.Translate("InfoBannerImprovePrivacy");
				}
			}
		}
	}
}
