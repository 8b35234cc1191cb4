/*
 * Backs the Web Protection settings page. It owns the HTTPS toggle and allowed-apps child view
 * models, both built over the same settings client, and exposes IsEnabled from the antivirus
 * module service. Availability is checked once in the constructor and again on every
 * ModuleAvailabilityChanged event. The domains list opens as a modal dialog through
 * IModalDialogService.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    [Export]
    [Reuse(ReuseType.Transient)]
    public class WebProtectionSettingsViewModel : ViewModel
    {
        private readonly IAntivirusModuleServiceClient _antivirusModulesService;
        private readonly IModalDialogService _modalDialogService;
        private readonly IWebProtectionPredefinedDomain _webProtectionPredefinedDomain;

        private bool _isEnabled;

        public WebProtectionSettingsViewModel(ISettingsServiceClient client, IAntivirusModuleServiceClient antivirusModulesService, IModalDialogService modalDialogService, IWebProtectionPredefinedDomain webProtectionPredefinedDomain)
        {
            _antivirusModulesService = antivirusModulesService;
            _modalDialogService = modalDialogService;
            _webProtectionPredefinedDomain = webProtectionPredefinedDomain;

            HttpsToggleViewModel = new HttpsToggleViewModel(client);
            AllowedApps = new AllowedAppsViewModel(SettingsListFacade.AllowedAppsFullPath(client));

            _antivirusModulesService.ModuleAvailabilityChanged += (s, e) => { CheckAvailability(); };
            CheckAvailability();
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public HttpsToggleViewModel HttpsToggleViewModel { get; }

        public AllowedAppsViewModel AllowedApps { get; }

        public DelegateCommand OpenDomainsListPopupCommand => new DelegateCommand(HandleOpenDomainListPopup);

        private void HandleOpenDomainListPopup()
        {
            // Cleared before Show so the new DomainsListViewModel, which copies only a non-empty
            // predefined domain, starts with empty input instead of a value left from an earlier
            // request.
            _webProtectionPredefinedDomain.Domain = string.Empty;
            _modalDialogService.Show<DomainsListViewModel>();
        }

        private void CheckAvailability()
        {
            var availableResponse = _antivirusModulesService.IsModuleAvailable(new IsModuleAvailableArgs() { Module = AntivirusModule.WebProtection });
            // A failed availability call counts as unavailable, so the page is enabled only when
            // the call succeeds and reports the module as available.
            IsEnabled = availableResponse.IsSuccess() && availableResponse.IsModuleAvailable;
        }
    }
}
