/*
 * Backs the dialog that lists trusted and blocked web domains and lets the user add, move or
 * delete them. The list is built from two ISettingsListFacade instances, trusted entries first and
 * then blocked ones. It is rebuilt on the UI thread whenever either facade or the elevated-list
 * wrapper reports a change. Single adds and deletes go through the facades, while moving a domain
 * between lists and clearing everything go through IWebProtectionElevatedSettingsDomainLists. The
 * local Domains collection is edited only after the service returns success; on failure the item's
 * status is reverted and the error logged. UserInput can be prefilled from
 * IWebProtectionPredefinedDomain and is validated by reducing it to a host name and matching that
 * against a regex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;
using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    [Export]
    [TransientReuse]
    public class DomainsListViewModel : ViewModel, IDomainsListViewModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DomainsListViewModel>();
        private readonly ISettingsListFacade _trustedDomains;
        private readonly ISettingsListFacade _blockedDomains;
        private readonly IWebProtectionElevatedSettingsDomainLists _webProtectionElevatedSettingsDomainLists;
        private readonly IUiThreadDispatcher _uiThreadDispatcher;

        /// <summary>
        /// Builds the allowed-domains facade, the denied-domains facade and the elevated wrapper
        /// over the same settings client, then delegates to the internal constructor, which takes
        /// these collaborators directly.
        /// </summary>
        public DomainsListViewModel(ISettingsServiceClient client, IUiThreadDispatcher uiThreadDispatcher, IWebProtectionPredefinedDomain webProtectionPredefinedDomain)
            : this(SettingsListFacade.AllowedDomains(client),
                   SettingsListFacade.DeniedDomains(client),
                   new WebProtectionElevatedSettingsDomainLists(client),
                   uiThreadDispatcher,
                   webProtectionPredefinedDomain)
        {
        }

        internal DomainsListViewModel(ISettingsListFacade trustedDomainList,
                                      ISettingsListFacade blockedDomainList,
                                      IWebProtectionElevatedSettingsDomainLists webProtectionSettingsDomainLists,
                                      IUiThreadDispatcher uiThreadDispatcher,
                                      IWebProtectionPredefinedDomain webProtectionPredefinedDomain)
        {
            _trustedDomains = trustedDomainList;
            _blockedDomains = blockedDomainList;
            _uiThreadDispatcher = uiThreadDispatcher;
            _webProtectionElevatedSettingsDomainLists = webProtectionSettingsDomainLists;

            // Domains is loaded once here; later refreshes replace the whole collection rather
            // than editing it in place.
            Domains = GetCombinedDomainItemList();
            CanInvokeModifyCommand = true;

            // Any change to either list or to the elevated operations, including changes this view
            // model caused itself, triggers a full reload through UpdateDomainsList.
            _trustedDomains.SettingsChanged += (sender, args) => { UpdateDomainsList(); };
            _blockedDomains.SettingsChanged += (sender, args) => { UpdateDomainsList(); };
            _webProtectionElevatedSettingsDomainLists.SettingsChanged += (sender, args) => { UpdateDomainsList(); };

            // An empty predefined domain leaves UserInput untouched, so it starts as the empty
            // string returned by its getter.
            if (!string.IsNullOrEmpty(webProtectionPredefinedDomain.Domain))
            {
                UserInput = webProtectionPredefinedDomain.Domain;
            }

            //Listen to the predefined URL changes only
            RegisterDisposable(Observable.FromEventPattern(webProtectionPredefinedDomain, "PropertyChanged").Subscribe(_ =>
                UserInput = webProtectionPredefinedDomain.Domain));
        }

        #region Properties

        /// <summary>
        /// Accepts either a single asterisk or a label of letters, digits and hyphens that does not
        /// start with a hyphen, then any dot- or hyphen-separated alphanumeric parts, ending in a
        /// dot and a 2 to 6 letter suffix; example.com and *.example.com match, while -example.com
        /// and example do not.
        /// </summary>
        private readonly Regex _userInputValidationRegex = new Regex(@"^(?!-)([*]{1}|[A-Za-z0-9-]+)([\-\.]{1}[A-Za-z0-9]+)*\.[A-Za-z]{2,6}$");

        public string UserInput
        {
            // Reads null as the empty string, so ExtractDomainNameFromUrl and the ToLower call in
            // AddDomain never receive null.
            get => GetProperty<string>() ?? string.Empty;
            set
            {
                SetProperty(value);
                // IsInputValid is computed from UserInput, so its change is announced here; the
                // two add commands observe it through ObservesCanExecute and enable or disable as
                // the text changes.
                RaisePropertyChanged(nameof(IsInputValid));
            }
        }

        /// <summary>
        /// Gates ModifyDomainCommand; it is briefly cleared while a failed change restores an
        /// item's status.
        /// </summary>
        public bool CanInvokeModifyCommand
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public ObservableCollection<DomainItem> Domains
        {
            get => GetProperty<ObservableCollection<DomainItem>>();
            private set => SetProperty(value);
        }

        public bool IsInputValid => _userInputValidationRegex.IsMatch(ExtractDomainNameFromUrl(UserInput));

        #endregion

        #region Commands

        /// <summary>
        /// The two add commands differ only in the target status and are enabled only while
        /// IsInputValid is true.
        /// </summary>
        public DelegateCommand AddTrustedDomainCommand => new DelegateCommand(() => AddDomain(DomainStatus.Trusted))
                                                                .ObservesCanExecute(() => IsInputValid);

        public DelegateCommand AddBlockedDomainCommand => new DelegateCommand(() => AddDomain(DomainStatus.Blocked))
                                                                .ObservesCanExecute(() => IsInputValid);

        public DelegateCommand DeleteAllCommand => new DelegateCommand(DeleteAllDomains);
        /// <summary>
        /// Acts on the item's current Status: Delete removes the item, any other status is passed
        /// to ModifyDomainList to move it, and a null item is ignored.
        /// </summary>
        public DelegateCommand<DomainItem> ModifyDomainCommand => new DelegateCommand<DomainItem>(domainItem =>
        {
            if (domainItem == null)
            {
                return;
            }
            var status = domainItem.Status;
            if (status == DomainStatus.Delete)
            {
                DeleteDomain(domainItem);
            }
            else
            {
                ModifyDomainList(domainItem.URL, status);
            }
        }).ObservesCanExecute(() => CanInvokeModifyCommand);

        #endregion

        #region Methods

        /// <summary>
        /// Lower-cases and normalises the input, then looks for it case-insensitively in the
        /// displayed list. A domain already shown with another status is moved with
        /// ModifyDomainList. A domain already shown with the same status is left as is. A new one
        /// is added through the matching facade and appended locally only on success. The input is
        /// cleared in every case except a failed add, which returns first.
        /// </summary>
        private void AddDomain(DomainStatus status)
        {
            var domainName = ExtractDomainNameFromUrl(UserInput.ToLower());
            var domainList = GetDomainList(status);

            var foundDomain = Domains.FirstOrDefault(l => string.Equals(l.URL, domainName, StringComparison.OrdinalIgnoreCase));

            //VLMS-8292 - check if domain is already added to a different list
            if (foundDomain != null)
            {
                // For example, adding example.com as Blocked while it is listed as Trusted calls
                // ModifyDomainList("example.com", Blocked) instead of creating a second entry.
                if (status != foundDomain.Status)
                {
                    ModifyDomainList(domainName, status);
                }
            }
            else
            {
                var response = domainList.Add(domainName);
                if(response.Response != EResponse.Success)
                {
                    _logger.Error("Unable to add {DomainName} to the List ", domainName);
                    return;
                }

                Domains.Add(new DomainItem(domainName, status));
            }

            UserInput = string.Empty;
        }

        /// <summary>
        /// Picks the list by an exact, case-sensitive lookup in a fresh read of the trusted list;
        /// anything not found there is removed from the blocked list. On failure the item's status
        /// is reverted and false is returned.
        /// </summary>
        private bool DeleteDomain(DomainItem domainItem)
        {
            var domainName = domainItem.URL;

            var response = _trustedDomains.Get().Value?.Contains(domainName) is true
                ? _trustedDomains.Remove(domainName)
                : _blockedDomains.Remove(domainName);

            if (response.Response != EResponse.Success)
            {
                _logger.Error("Unable to Remove the {Url} from List", domainItem.URL);
                // ModifyDomainCommand cannot execute while the item's status is being reverted,
                // because CanInvokeModifyCommand is false around RestoreStatus.
                CanInvokeModifyCommand = false;
                domainItem.RestoreStatus();
                CanInvokeModifyCommand = true;
                return false;
            }
            Domains.Remove(domainItem);

            return true;
        }

        /// <summary>
        /// Clears both lists with one elevated call and empties the local collection only when the
        /// service reports success.
        /// </summary>
        private void DeleteAllDomains()
        {
            if (!_webProtectionElevatedSettingsDomainLists.RemoveAllDomains().IsSuccess())
            {
                _logger.Error("Unable to remove all item from list");
                return;
            }

            Domains.Clear();
        }

        /// <summary>
        /// Only Trusted and Blocked are valid targets. The displayed item is found before calling
        /// the elevated service: allowed for Trusted, denied for Blocked. On failure that item's
        /// status is reverted while the command is gated off. On success the old entry is removed
        /// and a new one with the target status is appended, so the moved domain ends up last in
        /// Domains, and the input is cleared.
        /// </summary>
        private void ModifyDomainList(string domainName, DomainStatus status)
        {
            if (status != DomainStatus.Trusted && status != DomainStatus.Blocked)
            {
                _logger.Error("Invalid status {Status} on {DomainName}", status, domainName);
                return;
            }

            var foundDomainItem = Domains.FirstOrDefault(l => string.Equals(l.URL, domainName, StringComparison.OrdinalIgnoreCase));//exists on the opposite list

            var response = status == DomainStatus.Trusted
                ? _webProtectionElevatedSettingsDomainLists.ModifyAllowedDomain(domainName)
                : _webProtectionElevatedSettingsDomainLists.ModifyDeniedDomain(domainName);

            if (!response.IsSuccess())
            {
                CanInvokeModifyCommand = false;
                foundDomainItem?.RestoreStatus();
                CanInvokeModifyCommand = true;
                _logger.Error("Invalid return code {RetCode} on changing {DomainName} to {Status}", response.Response, domainName, status);
                return;
            }

            Domains.Remove(foundDomainItem);
            Domains.Add(new DomainItem(domainName, status));
            UserInput = string.Empty;
        }

        private void UpdateDomainsList()
        {
            // Replaces Domains through the dispatcher; the setter raises the property change, so
            // bindings pick up the new collection.
            _uiThreadDispatcher.Invoke(() => Domains = GetCombinedDomainItemList());
        }

        private string ExtractDomainNameFromUrl(string url)
        {
            (var isWildCard, var normalizeUrl) = ReplaceWildCardCharacter(url);
            var absoluteUrl = ToAbsoluteUrl(normalizeUrl);
            var hostName = GetHostName(absoluteUrl);
            return !string.IsNullOrEmpty(hostName) && isWildCard ? "*." + hostName : hostName;
        }

        private (bool IsWildCard, string NormalizeUrl) ReplaceWildCardCharacter(string url)
        {
            if (!url.StartsWith("*."))
            {
                return (false, url);
            }

            // Replace removes every occurrence of "*.", not only the leading one.
            var normalizeUrl = url.Replace("*.", string.Empty);
            return (true, normalizeUrl);
        }

        private string ToAbsoluteUrl(string url)
        {
            // Text that is neither a valid absolute nor a valid relative URI yields an empty
            // string, which later fails validation.
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var domainUri))
            {
                return string.Empty;
            }

            if (!domainUri.IsAbsoluteUri)
            {
                return "https://" + url;
            }

            return url;
        }

        private string GetHostName(string absoluteUrl)
        {
            if (!Uri.TryCreate(absoluteUrl, UriKind.Absolute, out var absoluteDomainUri))
            {
                return string.Empty;
            }

            try
            {
                return absoluteDomainUri.Host;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private ISettingsListFacade GetDomainList(DomainStatus status)
        {
            return status == DomainStatus.Trusted ? _trustedDomains : _blockedDomains;
        }

        private IEnumerable<DomainItem> GetDomainItems(GetSettingResponse<System.Collections.Generic.List<string>> domainItemResponse, DomainStatus status)
        {
            // A missing list value is treated as empty; each string becomes one DomainItem with
            // the given status.
            return (domainItemResponse.Value ?? new System.Collections.Generic.List<string>()).Select(url => new DomainItem(url, status));
        }

        private ObservableCollection<DomainItem> GetCombinedDomainItemList()
        {
            // Both lists must be read successfully; if either read fails, the view shows an empty
            // list rather than a partial one.
            var trustedDomainItems = _trustedDomains.Get();
            var blockedDomainItems = _blockedDomains.Get();

            if (trustedDomainItems.Response != EResponse.Success || blockedDomainItems.Response != EResponse.Success)
            {
                _logger.Error("Unable to retrieve domains list");
                return new ObservableCollection<DomainItem>();
            }

            var trustedDomains = GetDomainItems(trustedDomainItems, DomainStatus.Trusted);
            var blockedDomains = GetDomainItems(blockedDomainItems, DomainStatus.Blocked);

            return new ObservableCollection<DomainItem>(trustedDomains.Concat(blockedDomains));
        }

        #endregion
    }
}
