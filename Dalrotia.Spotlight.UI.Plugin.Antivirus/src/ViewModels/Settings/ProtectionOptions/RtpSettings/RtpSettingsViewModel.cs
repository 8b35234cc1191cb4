/*
 * Backs the real-time protection settings page, where each toggle and archive limit mirrors a
 * setting in the "Rtp" provider of ISettingsServiceClient. The constructor reads the initial
 * values straight into the fields. Every user change goes through ChangedByUser, which writes to
 * the backend and updates the field only when the write succeeds. The page also holds file and
 * folder exclusion view models built by a factory, the allowed-processes view model, and a popup
 * whose extension list view model is recreated each time it opens.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process;
using Prism.Commands;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.RtpSettings
{
	[Export]
	[Reuse(ReuseType.Transient)]
	public class RtpSettingsViewModel : ViewModel
	{
		private readonly ISettingsServiceClient _settingsServiceClient;
		private readonly ITranslator _translation;
		public ExtensionListViewModel ExtensionListViewModel { get; private set; }

		public IAllowedProcessesViewModel AllowedProcesses { get; private set; }


		private bool _isScanArchivesEnabled;

		public bool IsArchiveScanEnabled
		{
			get => _isScanArchivesEnabled;
			set
			{
				// When scanning is switched off, the archive limits are reloaded from the backend
				// and announced again, so the bound fields match what the backend now holds.
				ChangedByUser(value, ref _isScanArchivesEnabled);
				if (!value)
				{
					GetValuesForArchiveOptions();
					RaisePropertyChanged(nameof(ArchiveMaxRecursion));
					RaisePropertyChanged(nameof(ArchiveMaxCount));
					RaisePropertyChanged(nameof(ArchiveMaxSize));
				}

				RaisePropertyChanged(nameof(ScanArchivesToggleText));
			}
		}


		public string ScanArchivesToggleText => IsArchiveScanEnabled ? _translation.Translate("SettingsRtpArchivesToggleOn")
			: _translation.Translate("SettingsRtpArchivesToggleOff");


		private bool _isExtensionListPopupOpen;

		public bool IsExtensionListPopupOpen
		{
			get => _isExtensionListPopupOpen;
			set => SetProperty(ref _isExtensionListPopupOpen, value);
		}

		private uint _archiveMaxRecursion;

		public uint ArchiveMaxRecursion
		{
			get => _archiveMaxRecursion;
			set
			{
				ChangedByUser(value, ref _archiveMaxRecursion);
			}
		}

		private ulong _archiveMaxCount;

		public ulong ArchiveMaxCount
		{
			get => _archiveMaxCount;
			set
			{
				ChangedByUser(value, ref _archiveMaxCount);
			}
		}

        /// <summary>
        /// Value in bytes from Backend
        /// ( * 1000000 ) - Convert to MB for frontend
        /// </summary>
		private ulong _archiveMaxSize;

		public ulong ArchiveMaxSize
		{
			// The field holds bytes and the UI works in whole megabytes of 1,000,000 bytes;
			// integer division drops the remainder, so 25,500,000 bytes shows as 25.
			get => _archiveMaxSize / 1000000;
			set
			{
				// Converts megabytes back to bytes before the compare and write; entering 25
				// against a stored 25,500,000 sends 25,000,000, because the two differ.
				ChangedByUser(value * 1000000, ref _archiveMaxSize);
			}
		}

		private bool _isScanNetworkDrivesEnabled;

		public bool IsScanNetworkDrivesEnabled
		{
			get => _isScanNetworkDrivesEnabled;
			set
			{
				ChangedByUser(value, ref _isScanNetworkDrivesEnabled);
				RaisePropertyChanged(nameof(ScanNetworkDrivesToggleText));
			}
		}

		public string ScanNetworkDrivesToggleText =>
			IsScanNetworkDrivesEnabled ?
				_translation.Translate("SettingsRtpNetworkDrivesToggleOn") :
				_translation.Translate("SettingsRtpNetworkDrivesToggleOff");

		public IExclusionViewModel ExcludedFolders { get; private set; }

		public IExclusionViewModel ExcludedFiles { get; private set; }

		public DelegateCommand OpenExtensionListCommand => new DelegateCommand(OpenExtensionList);

		public RtpSettingsViewModel(ISettingsServiceClient settingsServiceClient, ITranslator translation, IFactory<IExclusionViewModelFactory> factory, IAllowedProcessesViewModel allowedProcesses)
		{
			_settingsServiceClient = settingsServiceClient;
			_translation = translation;
			// Fields are assigned directly rather than through the setters, so loading does not
			// write the values back to the backend.
			_isScanArchivesEnabled = GetSetting<bool>("IsArchiveScanEnabled");
			_isScanNetworkDrivesEnabled = GetSetting<bool>("IsScanNetworkDrivesEnabled");
			GetValuesForArchiveOptions();
			ExcludedFiles = CreateExclusionViewModel("File", factory);
			ExcludedFolders = CreateExclusionViewModel("Folder", factory);

			AllowedProcesses = allowedProcesses;

			LanguageDependentProperties.Add(nameof(ScanArchivesToggleText));
		}

		public override void OnStartHidingView(object newViewModel)
		{
			// Exclusion view models that implement IDisposable are disposed when the page starts
			// hiding.
			base.OnStartHidingView(newViewModel);
			(ExcludedFolders as System.IDisposable)?.Dispose();
			(ExcludedFiles as System.IDisposable)?.Dispose();
		}

		private void GetValuesForArchiveOptions()
		{
			// Setting names come from nameof, so these property names must stay identical to the
			// backend setting names.
			_archiveMaxRecursion = GetSetting<uint>(nameof(ArchiveMaxRecursion));
			_archiveMaxCount = GetSetting<ulong>(nameof(ArchiveMaxCount));
			_archiveMaxSize = GetSetting<ulong>(nameof(ArchiveMaxSize));
		}

		private T GetSetting<T>(string name)
		{
			return _settingsServiceClient.GetSetting<T>(new GetSettingArgs
			{
				SettingsProviderKey = "Rtp",
				Name = name
			}).Value;
		}

		/// <summary>
		/// The compiler fills property with the calling setter's name, which doubles as the backend
		/// setting name. The new value is compared with the backend's current value, not with the
		/// field; if they match, nothing is written and the field is left unchanged. A write that
		/// does not succeed also leaves the field unchanged and raises no notification.
		/// </summary>
		private void ChangedByUser<T>(T newValue, ref T target, [CallerMemberName] string property = "")
		{
			var propertyValue = GetSetting<T>(property);

			if (newValue.Equals(propertyValue))
			{
				return;
			}

			var response = _settingsServiceClient.SetSetting<T>(new SetSettingArgs<T>
			{
				SettingsProviderKey = "Rtp",
				Name = property,
				Value = newValue
			}).Response;

			if (response == EResponse.Success)
			{
				target = newValue;
				RaisePropertyChanged(property);
			}
		}

		private void OpenExtensionList()
		{
			// A new instance is built on every open, so the extension list is re-read from the
			// backend each time.
			ExtensionListViewModel = new ExtensionListViewModel(_settingsServiceClient, _translation);
			RaisePropertyChanged(nameof(ExtensionListViewModel));
			IsExtensionListPopupOpen = true;
		}

		/// <summary>
		/// Yields null when the factory returns no creator for the given name.
		/// </summary>
		private IExclusionViewModel CreateExclusionViewModel(string name, IFactory<IExclusionViewModelFactory> factory) => factory.Create(name)?.CreateExclusionViewModel();
	}
}
