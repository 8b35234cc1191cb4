/*
 * Lists the privacy settings that differ from the current profile level and lets the user reapply
 * all of them or only the checked ones. When the view is shown, it asks the service for the
 * current level and broken-rule count, compares that level to get issue ids, and turns each id
 * into a checked PrivacyItem; hiding the view clears the list again. FixCommand reapplies the
 * whole profile when every item is checked; otherwise, after a Yes in a confirmation dialog, it
 * synchronizes each checked item and applies a Custom level. While an apply runs, the status view
 * model is marked busy and OnApplyFinished stays subscribed until FinishApply undoes both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;

// ReSharper disable ArrangeThisQualifier

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile {
	[ExportEx]
	public class PrivacyProfileReapplyViewModel : UI.ViewModels.ViewModels.Pages.Privacy.PrivacyViewModelBase {
		private readonly IPrivacyProfileServiceClient _privacyProfileService;
		private readonly IMessageBox _messageBox;
		private readonly PrivacyProfileViewModel _privacyProfileViewModel;
		/// <summary>
		/// Backing field for BrokenRulesCount, filled from GetCurrentLevel in OnShowView.
		/// </summary>
		private int _brokenRulesCount;
		public object BreadCrumbProxyViewModel { get; private set; }
		public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

		public ICommand FixCommand {
			get {
				return GetCommand(nameof(FixCommand), () => {
					// A confirmation dialog appears if any item is unchecked, and its callback
					// decides. With every item checked, the whole profile is reapplied without
					// asking. The command can run only while Issues is non-empty, and OnShowView
					// calls UpdateCommand after filling the list.
					if (this.Issues.Any(i => !i.IsChecked)) {
						_messageBox.Show(MessageBoxDialog.YesNo, /*translation*/Translation.Translate("PrivacyProfileReapplyConfirmation"), null,
							this.OnCloseConfirmationDialog);
					} else {
						ConfirmReapply(true);
					}
				}, () => this.Issues.Count > 0);
			}
		}

		/// <summary>
		/// Undoes what ConfirmReapply set up. It runs from the ApplyFinished event, or at once when
		/// the request's response is Sent or InternalError.
		/// </summary>
		private void FinishApply() {
			this._privacyProfileService.ApplyFinished -= OnApplyFinished;
			UI.Common.ViewModels.ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = false;
		}

		/// <summary>
		/// Calls FinishApply, which detaches this handler, so it handles a single ApplyFinished.
		/// </summary>
		private void OnApplyFinished(object sender, DefaultArgs e) {
			FinishApply();
		}


		public ICommand BackCommand {
			get {
				return GetCommand(nameof(BackCommand), () => {
					// Going back does not call the service; it only switches the page and clears
					// the status page's busy flag.
					_privacyProfileViewModel.SetActivePage<PrivacyProfileStatusViewModel>();
					UI.Common.ViewModels.ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = false;
				});
			}
		}

		[ImportingConstructor]
		public PrivacyProfileReapplyViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager,
			IPrivacyProfileServiceClient privacyProfileService, IMessageBox messageBox, PrivacyProfileViewModel privacyProfileViewModel, IProduct product)
			: base(telemetryService, translationManager, product) {
			this._privacyProfileService = privacyProfileService;
			this._messageBox = messageBox;
			this._privacyProfileViewModel = privacyProfileViewModel;
			// Both properties are built from translated strings, so they are registered with the
			// base class's language-dependent list.
			LanguageDependentProperties.Add("FixButtonLabel");
			LanguageDependentProperties.Add(nameof(BrokenRulesCountString));
			this.InitBreadCrumbNavigation();
		}

		/// <summary>
		/// Three levels: the privacy main menu, which is navigable unless the menu style is Tile;
		/// the status page, reached through _privacyProfileViewModel; and this page, which is not
		/// navigable. If _privacyProfileViewModel is null, the proxy and the first view key are
		/// null.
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
					CanNavigateTo = true,
					LocId = /*translation*/ "PrivacyProfileStatusTitle",
					ViewKey = "PrivacyProfileStatus",
					ProxyVm = _privacyProfileViewModel
				},
				new BreadCrumbItem(null) {
					CanNavigateTo = false,
					LocId = /*translation*/ "PrivacyProfileReapplyTitle",
				}
			};
		}

		/// <summary>
		/// The busy flag is set and the handler subscribed before any request, so an ApplyFinished
		/// raised for it reaches FinishApply. The status page is activated at the end whatever the
		/// response.
		/// </summary>
		private void ConfirmReapply(bool allSettings) {
			UI.Common.ViewModels.ViewModel.GetViewModel<PrivacyProfileStatusViewModel>().IsBusy = true;
			_privacyProfileService.ApplyFinished += OnApplyFinished;

			if (allSettings) {
				var response = this._privacyProfileService.ReapplyCurrentProfile();
				if (response.Response == EResponse.Sent ||
					response.Response == EResponse.InternalError) {
					FinishApply();
				}
			} else {
				// Each checked issue is synchronized as enabled in Prevention mode, and unchecked
				// ones are skipped. The id is parsed back from the string set in OnShowView, e.g.
				// "12" becomes 12.
				foreach (var issue in Issues) {
					if (!issue.IsChecked) {
						continue;
					}
					this._privacyProfileService.Synchronize(new PrivacyProfileSynchArgs {
						Id = Convert.ToInt32(issue.Id),
						IsEnabled = true,
						Mode = PrivacyProfileMode.Prevention
					});
				}
				// A single Apply with the Custom level follows all the synchronizations.
				var response = this._privacyProfileService.Apply(new PrivacyProfileApplyArgs {
					Level = PrivacyLevel.Custom,
					Mode = PrivacyProfileMode.Prevention
				});

				if (response.Response == EResponse.Sent ||
					response.Response == EResponse.InternalError) {
					FinishApply();
				}
			}
			_privacyProfileViewModel?.SetActivePage<PrivacyProfileStatusViewModel>();
		}

		/// <summary>
		/// Filled in OnShowView and emptied in OnStartHidingView, so each showing starts from a
		/// fresh comparison.
		/// </summary>
		public ObservableCollection<PrivacyItem> Issues { get; } = new ObservableCollection<PrivacyItem>();

		public override void OnShowView(object previousViewModel) {
			PrivacyProfileGetCurrentLevelResponse response = this._privacyProfileService.GetCurrentLevel();
			// On InternalError this returns before base.OnShowView and leaves the count and the
			// list unchanged.
			if (response.Response == EResponse.InternalError) {
				return;
			}
			this.BrokenRulesCount = response.BrokenRulesCount;

			var responseIssues = this._privacyProfileService.CompareCurrentLevel(new PrivacyProfileLevelArgs {
				SessionId = Process.GetCurrentProcess().SessionId,
				Level = response.Level
			});
			// A null issue list also returns early, but after BrokenRulesCount has been updated.
			if (responseIssues.Issues == null) {
				return;
			}
			// Each int id becomes a checked item with resource keys built from it, e.g. 7 gives
			// "PPW_Setting_Title_7" and "PPW_Setting_Descr_7".
			foreach (int issue in responseIssues.Issues) {
				var item = new PrivacyItem {
					IsChecked = true,
					Id = issue.ToString(),
					TitleId = "PPW_Setting_Title_" + issue,
					DescriptionId = "PPW_Setting_Descr_" + issue
				};
				// Ticking or unticking an item refreshes FixButtonLabel and AllItemsChecked
				// through this handler.
				item.CheckedChanged += PrivacyItemOnCheckedChanged;
				this.Issues.Add(item);
			}
			// Re-evaluates the command's can-execute, which depends on Issues.Count.
			FixCommand.UpdateCommand();
			RaisePropertyChanged(nameof(AllItemsChecked));
			RaisePropertyChanged(nameof(FixButtonLabel));

			base.OnShowView(previousViewModel);
		}

		public override void OnStartHidingView(object newViewModel) {
			this.Issues.Clear();
			base.OnStartHidingView(newViewModel);
		}

		private void OnCloseConfirmationDialog(ModalDialogResultEventArgs result) {
			if (result.Result == ModalDialogResult.Yes) {
				this.ConfirmReapply(false);
			}
		}

		private void PrivacyItemOnCheckedChanged(object sender, System.EventArgs e) {
			RaisePropertyChanged(nameof(FixButtonLabel));
			RaisePropertyChanged(nameof(AllItemsChecked));
		}

		/// <summary>
		/// Setting the count also raises BrokenRulesCountString, which formats the count into a
		/// translated text.
		/// </summary>
		public int BrokenRulesCount {
			get {
				return this._brokenRulesCount;
			}
			set {
				this._brokenRulesCount = value;
				RaisePropertyChanged(nameof(BrokenRulesCount));
				RaisePropertyChanged(nameof(BrokenRulesCountString));
			}
		}

		public string BrokenRulesCountString {
			get {
				// translation PrivacyProfileReapplySettingsToFix
				return string.Format(Translation.Translate("PrivacyProfileReapplySettingsToFix"), BrokenRulesCount);
			}
		}

		/// <summary>
		/// Tri-state: true when all items are checked, which includes an empty list because All is
		/// true on empty; null when only some are checked; false when none are. The setter ignores
		/// null and sets every item to the given value.
		/// </summary>
		public bool? AllItemsChecked {
			get {
				if (this.Issues.All(i => i.IsChecked)) {
					return true;
				}
				if (this.Issues.Any(i => i.IsChecked)) {
					return null;
				}
				return false;
			}
			set {
				if (value != null) {
					this.Issues.ForEach(i => i.IsChecked = value.Value);
					RaisePropertyChanged(nameof(AllItemsChecked));
				}
			}
		}

		/// <summary>
		/// The "ignore all" text is shown when nothing is checked, including an empty list;
		/// otherwise the "fix selected" text is shown.
		/// </summary>
		public string FixButtonLabel {
			get {
				if (this.Issues.All(i => !i.IsChecked)) {
					// translation PrivacyProfileReapplyIgnoreAll
					return Translation.Translate("PrivacyProfileReapplyIgnoreAll");
				}
				// translation PrivacyProfileReapplyFixSelected
				return Translation.Translate("PrivacyProfileReapplyFixSelected");
			}
		}
	}
}
