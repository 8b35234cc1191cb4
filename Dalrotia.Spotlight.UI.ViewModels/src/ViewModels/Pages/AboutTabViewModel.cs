#nullable disable
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Spotlight.Common.Interface.Arguments;
using Spotlight.Common.Interface.Response;
using UI.ViewModels.Helper.Purchasing;
using System.Windows.Input;

using Spotlight.Common.Interface.Connect;
using Spotlight.Common.Interface.Services;
using Spotlight.Common.Interface.Services.CountryInfo.Ipc;
using Spotlight.Common.Utils;

using UI.Common.Commands;

using Core.Enums;

using DryIocAttributes;

using Functional;

using UI.ViewModels.Helper;

using Spotlight.Plugin.Antivirus.Interface.Arguments;
using Spotlight.Plugin.Antivirus.Interface.Services;

using UI.Common.Url;

using UI.Common;
using UI.Common.ViewModels;

using ViewModels.ModalDialogs.ProductUpdate;

using Acp.Resources.ConnectClient;

/// <summary>
/// ViewModel to display the About Tab
/// </summary>
[ExportEx]
public sealed class AboutTabViewModel : ViewModel
{
    private readonly ISpotlightVersion _spotlightVersion;
    private readonly IDashboardUrlService _urlService;
    private readonly IProductUrlManager _productUrlManager;
    private readonly IUpsellFlow _upsellFlow;
    private readonly IAntivirusProductInformationServiceClient _productInformationClient;
    private readonly IAntivirusUpdaterServiceClient _antivirusUpdaterService;
    private readonly ICountryInfoServiceClient _countryInfoService;

    /// <summary>
    /// Length of the window in days, counted back from today's UTC date; IsWithinWithdrawalPeriod
    /// turns it into the earliest creation date that still counts.
    /// </summary>
    private const int WithdrawalPeriodDays = 14;

    /// <summary>
    /// Country codes that enable the withdrawal link; the comparer ignores case, so a reported "de"
    /// matches "DE".
    /// </summary>
    private static readonly HashSet<string> EuCountryCodes = new(System.StringComparer.OrdinalIgnoreCase)
    {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR",
        "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT", "NL",
        "PL", "PT", "RO", "SK", "SI", "ES", "SE"
    };

    private readonly ILicenseServiceClient _licenseService;
    /// <summary>
    /// Starts true, so the upgrade button is visible until a bundle main license says otherwise.
    /// </summary>
    private bool _showUpgradeButton = true;
    private bool _showManageLicenseButton;
    private bool _showWithdrawalLink;

    /// <summary>
    /// Starts with empty strings rather than null so the Contains check in UpdateLicenseInfo can
    /// run before any bundle license has been seen; with these defaults IsPro is false, so other
    /// licenses get listed.
    /// </summary>
    private AboutLicense _mainLicense = new() { LicenseName = string.Empty, ExpiryDate = string.Empty };

    /// <summary>
    /// Gets the License Collection with Macro Properties.
    /// </summary>
    public ObservableCollection<AboutLicense> Licenses { get; set; }

    /// <summary>
    /// Determines the visibility of the Upgrade button.
    /// </summary>
    public bool ShowUpgradeButton
    {
        get => this._showUpgradeButton;
        set
        {
            this._showUpgradeButton = value;
            this.RaisePropertyChanged(nameof(this.ShowUpgradeButton));
        }
    }

    /// <summary>
    /// Determines the visibility of the Manage License button.
    /// </summary>
    public bool ShowManageLicenseButton
    {
        // True only when the manage flag is set and the upgrade button is hidden; when both are
        // set, ShowManageLicenseSecondaryButton is the true one instead. Example: upgrade true and
        // manage true give primary false and secondary true, so at most one manage button shows.
        get => this._showManageLicenseButton && !this._showUpgradeButton;
        set
        {
            this._showManageLicenseButton = value;
            this.RaisePropertyChanged(nameof(this.ShowManageLicenseButton));
            // The secondary button is derived from the same field, so its change is raised here
            // too.
            this.RaisePropertyChanged(nameof(this.ShowManageLicenseSecondaryButton));
        }
    }

    /// <summary>
    /// Determines the visibility of the Manage License secondary button.
    /// </summary>
    public bool ShowManageLicenseSecondaryButton => this._showUpgradeButton && this._showManageLicenseButton;

    /// <summary>
    /// Determines the visibility of the withdrawal link.
    /// Only shown for users in the EU within the 14-day withdrawal period.
    /// </summary>
    public bool ShowWithdrawalLink
    {
        get => this._showWithdrawalLink;
        set
        {
            this._showWithdrawalLink = value;
            this.RaisePropertyChanged(nameof(this.ShowWithdrawalLink));
        }
    }

    /// <summary>
    /// Gets the version number of Spotlight.
    /// </summary>
    public string VersionNumber => _spotlightVersion.ToFullVersion();

    /// <summary>
    /// Gets the EPP sdk version number.
    /// </summary>
    public string SdkVersionNumber
    {
        get => this.GetProperty<string>(nameof(this.SdkVersionNumber));
        set => this.SetProperty(value, nameof(this.SdkVersionNumber));
    }

    /// <summary>
    /// Gets the EPP vdf version number.
    /// </summary>
    public string VdfVersionNumber
    {
        get => this.GetProperty<string>(nameof(this.VdfVersionNumber));
        set => this.SetProperty(value, nameof(this.VdfVersionNumber));
    }

    /// <summary>
    /// Gets the copyright text including the build year.
    /// </summary>
    public string CopyrightText => string.Format(this.Translation.Translate("AboutCopyrightLabel"), this.GetCopyrightYear());

    /// <summary>
    /// Command which is called when the upgrade button is clicked.
    /// </summary>
    public ICommand UpgradeCommand =>
        this.GetCommand(nameof(this.UpgradeCommand), () =>
        {
            // Passes UrlSource.AboutTab to the flow as the origin of the request.
            _upsellFlow.RunAsync(UrlSource.AboutTab);
        });

    /// <summary>
    /// Command which is called when the manage license button is clicked.
    /// </summary>
    public ICommand ManageLicenseCommand =>
        this.GetCommand(nameof(this.ManageLicenseCommand), async () =>
        {
            // Asks for a dashboard link to the subscriptions plans path; the result is optional,
            // and MatchSome opens it only when a URL came back, so otherwise nothing happens.
            var optionalDashboardUrl = await _urlService.GetDashboardUrlAsync("/dashboard/subscriptions/tabs/plans");
            optionalDashboardUrl.MatchSome(
                uri => _productUrlManager.OpenCustom(uri)
            );
        });

    /// <summary>
    /// Command which is called when the check for update button is clicked.
    /// </summary>
    public ICommand CheckForUpdatesCommand { get; }

    /// <summary>
    /// Command to open the EULA, Privacy Policy or the Terms and Conditions link.
    /// </summary>
    public ICommand OpenEulaPrivacyPolicyLinkCommand =>
        this.GetCommand<object>(nameof(this.OpenEulaPrivacyPolicyLinkCommand), o =>
        {
            // The parameter is matched against boxed int constants: only an int 1 opens the
            // privacy page and only an int 2 the terms page; null becomes 0, and anything else,
            // including the string "1", falls to the EULA.
            switch (o ?? 0)
            {
                case 1:
                    _productUrlManager.OpenPrivacy();
                    break;

                case 2:
                    _productUrlManager.OpenTermsAndConditions();
                    break;

                default:
                    _productUrlManager.OpenEula();
                    break;
            }
        });

    /// <summary>
    /// Command to withdraw from contract (opens the withdrawal form).
    /// </summary>
    public ICommand WithdrawFromContractCommand =>
        this.GetCommand(nameof(this.WithdrawFromContractCommand), () =>
        {
            // The UI language's two-letter code, uppercased (for example "DE" for German), fills
            // the display-language part of the link.
            var currentLanguage = Translation.CurrentLanguage.TwoLetterISOLanguageName.ToUpperInvariant();
            // The country code comes from the country info service when it has one; if the info or
            // its code is null, the language code is used instead, so a German UI without country
            // info gives "DE" for both parts.
            var countryCode = _countryInfoService.GetCountryInfo()?.CountryCode?.ToUpperInvariant() ?? currentLanguage;
            var withdrawalUrl = $"https://sitedirector.example/932743328/?ssdcat=431&displang=iso2:{currentLanguage}&displocale=iso2:{countryCode}";
            _productUrlManager.OpenCustom(new System.Uri(withdrawalUrl));
        });

    /// <summary>
    /// Initializes a new instance of the <see cref="AboutTabViewModel"/> class.
    /// </summary>
    public AboutTabViewModel(
        ILicenseServiceClient licenseService,
        ISpotlightVersion spotlightVersion,
        IDashboardUrlService urlService,
        IProductUrlManager productUrlManager,
        IUpsellFlow upsellFlow,
        IProductUpdateViewModel productUpdateViewModel,
        IProductUpdateModel productUpdateModel,
        IAntivirusProductInformationServiceClient productInformationClient,
        IAntivirusUpdaterServiceClient antivirusUpdaterService,
        ICountryInfoServiceClient countryInfoService)
    {
        _spotlightVersion = spotlightVersion;
        _urlService = urlService;
        _licenseService = licenseService;
        _productUrlManager = productUrlManager;
        _upsellFlow = upsellFlow;
        _productInformationClient = productInformationClient;
        _antivirusUpdaterService = antivirusUpdaterService;
        _countryInfoService = countryInfoService;

        // The update view model is initialized here, and the check-for-updates command wraps the
        // update model's start method, so pressing the button starts that model's check
        // asynchronously.
        productUpdateViewModel.Initialize();
        this.CheckForUpdatesCommand = new AsyncCommand(productUpdateModel.StartCheckForUpdatesAsync);

        // Starts empty and is filled only once OnShowView or a license event runs.
        this.Licenses = [];
    }

    /// <inheritdoc/>
    protected override void OnLanguageChanged()
    {
        this.RaisePropertyChanged(nameof(this.CopyrightText));
        this.UpdateLicenseInfo(this._licenseService.GetMainLicense().License);
        base.OnLanguageChanged();
    }

    /// <inheritdoc />
    public override void OnStartHidingView(object newViewModel)
    {
        // Pairs with the subscriptions in OnShowView; without it, each show would add another
        // handler and refreshes would keep running while the tab is hidden.
        this._licenseService.LicenseChanged -= this.OnLicenseChanged;
        this._antivirusUpdaterService.UpdateStatusChanged -= this.OnUpdateStatusChanged;
        base.OnStartHidingView(newViewModel);
    }

    /// <inheritdoc/>
    public override void OnShowView(object previousViewModel)
    {
        // Handlers are attached before the initial load below, so a change that arrives during the
        // load still triggers a refresh.
        this._licenseService.LicenseChanged += this.OnLicenseChanged;
        this._antivirusUpdaterService.UpdateStatusChanged += this.OnUpdateStatusChanged;

        // The same main license feeds both the license list and the withdrawal check.
        var licenseInfo = _licenseService.GetMainLicense().License;
        UpdateLicenseInfo(licenseInfo);
        this.UpdateEPPVersion();
        UpdateWithdrawalLinkVisibility(licenseInfo);

        base.OnShowView(previousViewModel);
    }

    private void UpdateEPPVersion()
    {
        var productInformation = _productInformationClient.GetEppProductInformation();
        // When the request fails, the previous SDK and VDF strings stay as they were.
        if (!productInformation.IsSuccess())
        {
            return;
        }

        // Missing product information or a missing version gives an empty string rather than null.
        this.SdkVersionNumber = productInformation.ProductInformation?.SdkVersion?.ToString() ?? string.Empty;
        this.VdfVersionNumber = productInformation.ProductInformation?.VdfVersion?.ToString() ?? string.Empty;
    }

    private void OnLicenseChanged(object sender, System.EventArgs e)
    {
        this.UpdateLicenseInfo(this._licenseService.GetMainLicense().License);
    }

    private void OnUpdateStatusChanged(object sender, AntivirusUpdaterStatusNotificationArgs e)
    {
        // Any updater status change reloads both version strings.
        this.UpdateEPPVersion();
    }

    private void UpdateLicenseInfo(LicenseInformation mainLicense)
    {
        this.Logger.Verbose("Updating the licenses");

        // Only a main license whose app type is Bundle replaces _mainLicense; for any other or
        // null license, _mainLicense keeps its previous value, which at first is the empty non-pro
        // entry.
        if (mainLicense?.App is { AppType: Acp.Resources.ConnectServices.AppType.Bundle })
        {
            this.Logger.Verbose("Bundle main license information found");
            this.UpdateBundleLicense(mainLicense);
        }

        // A pro main license, or one whose name contains "Prime" in that exact casing, stops here,
        // so only the main entry is listed; otherwise UpdateOtherLicenses clears the list and
        // fills it with product licenses instead.
        if (this._mainLicense.IsPro || this._mainLicense.LicenseName.Contains("Prime"))
        {
            this.Logger.Verbose("Main pro license - not showing any other licenses");
            return;
        }

        this.UpdateOtherLicenses();
    }

    private void UpdateBundleLicense(LicenseInformation mainLicense)
    {
        // The work runs through the UI dispatcher so the bound collection and the button
        // properties change on the UI thread.
        this.UiThreadDispatcher.Invoke(() =>
        {
            // Upgrade is set first because the ShowManageLicenseButton setter raises notifications
            // whose getters read _showUpgradeButton; a Free bundle license shows upgrade and hides
            // manage, and any other type does the reverse.
            this.ShowUpgradeButton = mainLicense.Type == Acp.Resources.ConnectServices.LicenseType.Free;
            this.ShowManageLicenseButton = !this.ShowUpgradeButton;

            this.Licenses.Clear();
            this._mainLicense = AboutLicense.CreateFrom(mainLicense);
            this.Licenses.Add(this._mainLicense);

            this.Logger.Verbose("Main license information: {LicenseName} ({IsPro}, {ExpiryDate})", this._mainLicense.LicenseName, this._mainLicense.IsPro, this._mainLicense.ExpiryDate);
        });
    }

    private void UpdateOtherLicenses()
    {
        this.UiThreadDispatcher.Invoke(() =>
        {
            this.Licenses.Clear();
            // Each Product enum value is queried with its own license request, all inside the
            // dispatcher call.
            foreach (var product in EnumValues.GetAll<Product>())
            {
                var licenseResponse = this._licenseService.GetLicense(new LicenseServiceGetLicenseArgs { Product = product });

                this.Logger.Verbose("Product license: {DisplayText} ({Type}, {AppType})", licenseResponse?.License?.App?.DisplayText, licenseResponse?.License?.Type, licenseResponse?.License?.App?.AppType);

                // Skips a product with no license or app, a failed response, a Free license or a
                // Bundle app, so only paid non-bundle licenses remain.
                if (licenseResponse?.License?.App is null
                 || licenseResponse.Response != EResponse.Success
                 || licenseResponse.License.Type == Acp.Resources.ConnectServices.LicenseType.Free
                 || licenseResponse.License.App.AppType == Acp.Resources.ConnectServices.AppType.Bundle)
                {
                    continue;
                }

                // Any qualifying license turns on the manage button, even one that isn't added to
                // the list below.
                this.ShowManageLicenseButton = true;

                // Adding stops once the list holds more than 10 entries, so at most 11 are shown;
                // later matches still set the manage flag above.
                if (this.Licenses.Count > 10)
                {
                    continue;
                }

                var aboutLicense = AboutLicense.CreateFrom(licenseResponse.License);
                this.Licenses.Add(aboutLicense);
                this.Logger.Verbose("Other license information: {LicenseName} ({IsPro}, {ExpiryDate})", aboutLicense.LicenseName, aboutLicense.IsPro, aboutLicense.ExpiryDate);
            }
        });
    }

    private void UpdateWithdrawalLinkVisibility(LicenseInformation mainLicense)
    {
        var countryInfo = _countryInfoService.GetCountryInfo();

        // The link stays hidden unless the country lookup succeeded and returned a non-empty code
        // found in EuCountryCodes.
        if (countryInfo is null || !countryInfo.IsSuccess() || string.IsNullOrEmpty(countryInfo.CountryCode) || !EuCountryCodes.Contains(countryInfo.CountryCode))
        {
            this.ShowWithdrawalLink = false;
            return;
        }

        // The main license is checked first; if it doesn't qualify, each product license is tried,
        // and the first one within the period shows the link.
        if (IsWithinWithdrawalPeriod(mainLicense))
        {
            this.ShowWithdrawalLink = true;
            return;
        }

        foreach (var product in EnumValues.GetAll<Product>())
        {
            var licenseResponse = this._licenseService.GetLicense(new LicenseServiceGetLicenseArgs { Product = product });
            if (IsWithinWithdrawalPeriod(licenseResponse?.License))
            {
                this.ShowWithdrawalLink = true;
                return;
            }
        }

        this.ShowWithdrawalLink = false;
    }

    private static bool IsWithinWithdrawalPeriod(LicenseInformation license)
    {
        // Null, Free and trial licenses never qualify.
        if (license is null || license.Type == Acp.Resources.ConnectServices.LicenseType.Free || license.IsTrial())
        {
            return false;
        }

        // Example: with today's UTC date D, the start is D minus 14 days; a license created on
        // that day or later qualifies, and one created on D minus 15 does not. Only dates are
        // compared, so the time of day doesn't matter.
        var withdrawalPeriodStartDate = System.DateTime.UtcNow.Date.AddDays(-WithdrawalPeriodDays);

        // If the creation date can't be read, the license doesn't qualify.
        return license.TryGetCreationDateAsUtc()
            .Match(
                creationDateUtc => creationDateUtc.Date >= withdrawalPeriodStartDate,
                () => false
            );
    }

    private string GetCopyrightYear()
    {
        return ProductDefinitions.BuildDate.ToString("yyyy");
    }
}

/// <summary>
/// Holds the license data displayed on the About tab.
/// </summary>
public struct AboutLicense
{
    /// <summary>
    /// The name of the License.
    /// </summary>
    public string LicenseName { get; set; }

    /// <summary>
    /// The expiry date of the license.
    /// </summary>
    public string ExpiryDate { get; set; }

    /// <summary>
    /// Is the license a pro or not.
    /// </summary>
    public bool IsPro { get; set; }

    /// <summary>
    /// Fills the data from the provided license.
    /// </summary>
    /// <param name="license">The license containing the data.</param>
    /// <returns>The filled structure.</returns>
    public static AboutLicense CreateFrom(LicenseInformation license)
    {
        // Subscription licenses get an empty expiry string; the others show the expiration date
        // converted to local time as a short date in the current UI culture. IsPro is true for
        // every non-Free type. license.App must not be null, because its DisplayText is read
        // directly.
        return new AboutLicense
        {
            LicenseName = license.App.DisplayText,
            ExpiryDate = license.IsSubscriptionEnabled ? string.Empty : license.GetExpirationDateAsUtc().ToLocalTime().ToString("d", CultureInfo.CurrentUICulture),
            IsPro = license.Type != Acp.Resources.ConnectServices.LicenseType.Free
        };
    }
}
