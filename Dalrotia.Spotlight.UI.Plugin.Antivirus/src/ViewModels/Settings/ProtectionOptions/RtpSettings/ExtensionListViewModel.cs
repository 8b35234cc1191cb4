/*
 * Lets the user browse, filter, add and remove the entries of the "FileExtensions" setting in the
 * "Rtp" settings provider, and reset them to the backend default. The list is loaded once at
 * construction into a backing List<string>, which a sorted and filtered ListCollectionView wraps,
 * and the text typed into UserInput is sanitized and used as the filter prefix. Every add or
 * remove edits the backing list first, writes the whole list back, and undoes the edit if the
 * write fails. A failed add is reported through INotifyDataErrorInfo on UserInput, and any later
 * change to the input clears it.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.RtpSettings
{
	public class ExtensionListViewModel : ViewModel, INotifyDataErrorInfo
	{
		private readonly ISettingsServiceClient _settingsServiceClient;
		public ListCollectionView FilteredExtensions { get; set; }

		private readonly string _couldnotAddExtensionMessage;

		public bool HasErrors { get; private set; }

		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		/// <summary>
		/// Backing list shared with FilteredExtensions; it is the exact object sent to the backend
		/// on each write and is replaced wholesale on reset.
		/// </summary>
		private List<string> _underlyingCollection;

		private string _userInput;

		public string UserInput
		{
			get => _userInput;
			set
			{
				// Sanitizing must happen before Refresh because the view's filter reads
				// _sanitizedUserInput; for example "  .exe" becomes "EXE", and only entries
				// starting with "EXE" stay visible.
				_sanitizedUserInput = SanitizeUserInput(value);
				_userInput = value;
				FilteredExtensions.Refresh();
				RaisePropertyChanged(nameof(UserInput));
				// Any edit to the text removes a pending add error.
				ClearErrors();
			}
		}

		private string _sanitizedUserInput;

		private bool _resetConfirmationPopupOpen;

		public bool ResetConfirmationPopupOpen
		{
			get => _resetConfirmationPopupOpen;
			set => SetProperty(ref _resetConfirmationPopupOpen, value);
		}

		public DelegateCommand AddExtensionCommand => new DelegateCommand(AddExtension);

		public DelegateCommand ResetCommand => new DelegateCommand(() => { ResetConfirmationPopupOpen = true; });

		public DelegateCommand<string> RemoveExtensionCommand => new DelegateCommand<string>(RemoveExtension);

		public DelegateCommand RestoreDefaultExtensionsCommand => new DelegateCommand(ResetExtensionList);

		public ExtensionListViewModel(ISettingsServiceClient settingsServiceClient, ITranslator translation)
		{
			_couldnotAddExtensionMessage = translation.Translate("CouldNotAddExtensionToRtpExtensionList");
			// Set before the view is built because the filter passes this value to StartsWith,
			// which throws on null; an empty prefix matches every entry, so the full list shows.
			_sanitizedUserInput = string.Empty;
			_settingsServiceClient = settingsServiceClient;
			GetFileExtensionList();
		}

		/// <summary>
		/// Ignores propertyName: while HasErrors is true, the one translated add-failure message is
		/// returned for any property.
		/// </summary>
		public IEnumerable GetErrors(string propertyName)
		{
			if (HasErrors)
			{
				yield return _couldnotAddExtensionMessage;
			}
		}
		private void AddExtension()
		{
			RaisePropertyChanged(nameof(UserInput));
			// Blank input (after sanitizing) and values already in the list are ignored; the
			// duplicate check is an exact match against the upper-cased text.
			if (string.IsNullOrWhiteSpace(_sanitizedUserInput) || _underlyingCollection.Contains(_sanitizedUserInput))
			{
				return;
			}

			// The list is changed before the write because TryUpdateExtensionList sends
			// _underlyingCollection itself.
			_underlyingCollection.Add(_sanitizedUserInput);

			if (!TryUpdateExtensionList())
			{
				_underlyingCollection.Remove(_sanitizedUserInput);
				RaiseError();
				return;
			}

			// Clearing the input through the setter also resets the filter prefix, refreshes the
			// view and clears errors.
			UserInput = string.Empty;
			FilteredExtensions.Refresh();
		}

		private void RemoveExtension(string toBeRemoved)
		{
			_underlyingCollection.Remove(toBeRemoved);

			if (!TryUpdateExtensionList())
			{
				// If for some reason it could not be updated in the settingsPlugin then re-add to the list
				_underlyingCollection.Add(toBeRemoved);
				return;
			}

			FilteredExtensions.Refresh();
		}

		private void ResetExtensionList()
		{
			// Asks the backend to restore the default list and, on success, rebuilds the view
			// around the returned list; the popup closes whether or not the reset worked.
			var response =
				_settingsServiceClient.Reset<List<string>>(new ResetSettingArgs("Rtp", "FileExtensions"));

			if (response.Response == EResponse.Success)
			{
				RecreateFilteredListView(response.Value);
				// Done after the view is rebuilt so that the refresh in the UserInput setter
				// reaches the new view.
				UserInput = string.Empty;
			}
			ResetConfirmationPopupOpen = false;
		}

		private bool TryUpdateExtensionList()
		{
			var response = _settingsServiceClient.SetSetting(
				new SetSettingArgs<List<string>>
				{
					SettingsProviderKey = "Rtp",
					Name = "FileExtensions",
					Value = _underlyingCollection
				});

			return response.Response == EResponse.Success;
		}

		private void RecreateFilteredListView(List<string> newList)
		{
			_underlyingCollection = newList;
			// Detaching stops the old view from tracking a list that is no longer the backing
			// collection.
			FilteredExtensions?.DetachFromSourceCollection();
			FilteredExtensions =
				new ListCollectionView(newList)
				{
					CustomSort = StringComparer.InvariantCulture,
					Filter = x => (x as string)?.StartsWith(_sanitizedUserInput) ?? false
				};

			RaisePropertyChanged(nameof(FilteredExtensions));
		}

		private void GetFileExtensionList()
		{
			var extensionListResponse = _settingsServiceClient.GetSetting<List<string>>(new GetSettingArgs()
			{
				SettingsProviderKey = "Rtp",
				Name = "FileExtensions"
			});

			// A failed read gives the user an empty list, so the view is still created.
			var extensionList = extensionListResponse.Response == EResponse.Success ? extensionListResponse.Value : new List<string>();
			RecreateFilteredListView(extensionList);
		}

		private static string SanitizeUserInput(string value)
		{
			// Keeps letters, digits and the wildcards * and ?, then upper-cases the result, so
			// "*.Tx?" becomes "*TX?".
			return new string(value.Where(x => char.IsLetterOrDigit(x) || x == '*' || x == '?').ToArray())
				.ToUpperInvariant();
		}

		private void RaiseError()
		{
			HasErrors = true;
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(UserInput)));
		}

		private void ClearErrors()
		{
			HasErrors = false;
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(UserInput)));
		}
	}
}
