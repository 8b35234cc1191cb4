/*
 * Lets the user preview and choose a colour scheme on a notification page, and applies each choice
 * to the scheme selector at once. The constructor first saves the active scheme. It then builds
 * one UiColorScheme per available scheme and selects the active one before it turns on switch
 * telemetry, so the starting selection is not reported as a user switch. If the page starts hiding
 * without ContinueCommand having run, the saved scheme is put back. Continue keeps the previewed
 * scheme, sends telemetry and leaves for the dashboard. Showing the page writes a flag to user
 * settings.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using DryIocAttributes;
using Prism.Commands;
using System.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
	[ExportEx(typeof(ILightModeNotificationPageViewModel))]
	[ExportEx(typeof(LightModeNotificationPageViewModel))]
	[Navigation(null)]
	internal sealed class LightModeNotificationPageViewModel : StartPageViewModel, ILightModeNotificationPageViewModel
	{
		private readonly ICurrentUserSettings _settings;
		private readonly IColorSchemeSelector _colorScheme;

		/// <summary>
		/// This is the list wrapper the user picked. The raw scheme is read from its ColorScheme.
		/// </summary>
		private UiColorScheme _selectedColorScheme;
		/// <summary>
		/// This holds the scheme that was active at construction. It is restored on hide unless
		/// Continue was clicked.
		/// </summary>
		private ColorScheme _initialColorScheme;
		/// <summary>
		/// It stays false until InitializeColorSchemes has made its own selection, so that
		/// programmatic set sends no switch telemetry.
		/// </summary>
		private bool _trackSwitchBetweenSchemes;
		/// <summary>
		/// Only ContinueCommand sets this. OnStartHidingView uses it to decide whether the
		/// previewed scheme survives.
		/// </summary>
		private bool _continueClicked;

		public LightModeNotificationPageViewModel(ICurrentUserSettings userSettings, 
			INavigationService navigationService, 
			ISmartScanFlow smartScanFlow, 
			IColorSchemeSelector colorScheme) : base(userSettings, navigationService, smartScanFlow)
		{
			_settings = userSettings;
			_colorScheme = colorScheme;
			InitializeColorSchemes();
		}

		/// <summary>
		/// The text follows the selector's active scheme, not the list selection. For example, a
		/// Dark scheme gives the key "LightModeKeepDark" and any other scheme gives
		/// "LightModeTryLight".
		/// </summary>
		public string ContinueText =>
			Translation.Translate(_colorScheme.ActiveColorScheme == ColorScheme.Dark
				? "LightModeKeepDark"
				: "LightModeTryLight");

		#region Methods

		public override void OnShowView(object previousViewModel)
		{
			_settings.Write(SettingsSections.UserInterface, "LightModeNotificationShown", true);
			base.OnShowView(previousViewModel);
		}

		public override void OnStartHidingView(object newViewModel)
		{
			// Leaving the page any other way undoes the live preview the SelectedColorScheme
			// setter applied.
			if (!_continueClicked)
			{
				_colorScheme.ActiveColorScheme = _initialColorScheme;
			}

			base.OnStartHidingView(newViewModel);
		}

		#endregion Methods

		#region Commands
		// ReSharper disable once MemberCanBePrivate.Global - used in Xaml
		public ICommand ContinueCommand
		{
			get
			{
				// A new DelegateCommand is built on every read of this property.
				return new DelegateCommand(() =>
				{
					_continueClicked = true;
					SendTelemetryAndGoToDashboard(_selectedColorScheme.ColorScheme == ColorScheme.Dark
						? "continue_dark_mode_from_update_notification"
						: "continue_light_mode_from_update_notification");
				});
			}
		}

		#endregion

		#region Binding properties
		// ReSharper disable once MemberCanBePrivate.Global => used in Xaml
		public List<UiColorScheme> ColorSchemes { get; set; }

		// ReSharper disable once MemberCanBePrivate.Global => used in Xaml
		public UiColorScheme SelectedColorScheme
		{
			get
			{
				return _selectedColorScheme;
			}
			set
			{
				_selectedColorScheme = value;
				// The scheme is applied to the selector immediately, so the whole UI previews it
				// before Continue.
				_colorScheme.ActiveColorScheme = _selectedColorScheme.ColorScheme;

				RaisePropertyChanged(nameof(SelectedColorScheme));
				// ContinueText depends on the active scheme changed above, so its binding must be
				// refreshed too.
				RaisePropertyChanged(nameof(ContinueText));

				if (_trackSwitchBetweenSchemes)
				{
					// Anything other than Dark is reported as light. For example, a Bright
					// selection sends "switch_to_light".
					var scheme = value.ColorScheme == ColorScheme.Dark ? "dark" : "light";
					TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "switch_to_" + scheme });
				}
			}
		}

		#endregion

		private void InitializeColorSchemes()
		{
			// This is saved before SelectedColorScheme is set below, because that setter changes
			// the active scheme.
			_initialColorScheme = _colorScheme.ActiveColorScheme;

			ColorSchemes = new List<UiColorScheme>();
			foreach (var colorScheme in _colorScheme.AvailableColorSchemes)
			{
				// The second argument is true only for the Bright (light) entry.
				ColorSchemes.Add(new UiColorScheme(colorScheme, colorScheme == ColorScheme.Bright));
			}

			// Going through the property applies the scheme and raises the change notifications.
			// No telemetry is sent, because tracking is still off.
			SelectedColorScheme = ColorSchemes.FirstOrDefault(c => c.ColorScheme == _colorScheme.ActiveColorScheme);
			_trackSwitchBetweenSchemes = true;
		}
	}
}
