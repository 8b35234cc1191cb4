/*
 * Works out how the Get Prime / Get Pro navigation button looks and behaves for the current
 * license. "Non-intrusive" mode applies only when the paid-promo specification reports a paid,
 * non-Prime license and the UseGetProUpsellButton feature is absent. The button is visible in
 * non-intrusive mode, or when the license is not Pro or is ad-free and the status is Loaded. The
 * feature flag alone picks the label resource id and the target. Non-intrusive mode alone picks
 * the icon, and the colour theme setting picks which variant of it.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using DryIocAttributes;

using IGetPrimeOrProButtonInfo = Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime.IGetPrimeOrProButtonInfo;
using PrimeOrProButtonInfo = Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.PrimeOrProButtonInfo;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IGetPrimeOrProButtonInfoProvider))]
    public class GetPrimeOrProButtonInfoProvider: IGetPrimeOrProButtonInfoProvider
    {
        private readonly ILicenseServiceClient _licenseServiceClient;
        private readonly IPaidPromoSpecification _paidPromoSpecification;
        private readonly ICurrentUserSettings _currentUserSettings;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;

        public GetPrimeOrProButtonInfoProvider(ILicenseServiceClient licenseServiceClient,
            IPaidPromoSpecification paidPromoSpecification,
            ICurrentUserSettings currentUserSettings,
            IReadOnlyProductFeatureSet productFeatureSet)
        {
            _licenseServiceClient = licenseServiceClient;
            _paidPromoSpecification = paidPromoSpecification;
            _currentUserSettings = currentUserSettings;
            _productFeatureSet = productFeatureSet;
        }

        public IGetPrimeOrProButtonInfo GetButtonInfo(StatusType status)
        {
            // If GetMainLicense returns null, mainLicense is null and is passed on as is to the
            // checks below.
            var mainLicense = _licenseServiceClient.GetMainLicense()?.License;
            var isNonIntrusive = IsPaidPromoAllowed(mainLicense);
            // Example: a Pro license that is not ad-free gives isProFree = false, so the button
            // can then only be visible through non-intrusive mode.
            var isProFree = mainLicense.IsPro() == false || mainLicense.IsAdFree();
            // Example: isNonIntrusive = false, isProFree = true, status Loaded gives visible. The
            // same values with any other status give hidden.
            var isLocallyVisible = isNonIntrusive || (isProFree && status == StatusType.Loaded);

            return new PrimeOrProButtonInfo(isLocallyVisible, isNonIntrusive, GetIconResourceName(isNonIntrusive),
                GetTextLocId(), GetTarget());
        }

        private string GetIconResourceName(bool isNonIntrusive)
        {
            // Outside non-intrusive mode the icon never depends on the theme.
            if (isNonIntrusive == false) return "imgPrimeIconV1";

            // The theme defaults to "Dark" when unset. Any other stored value, including a
            // different casing of "Dark", selects the bright icon.
            var theme = _currentUserSettings.Read<string>(SettingsSections.UserInterface, "ColorScheme", "Dark");
            return theme == "Dark" ? "imgPrimeIconV2Dark" : "imgPrimeIconV2Bright";
        }

        private bool IsPaidPromoAllowed(LicenseInformation mainLicense)
        {
            // When the Get Pro experiment is on, non-intrusive mode is always off, whatever the
            // license is.
            return IsGetProExperimentEnabled() == false
                && _paidPromoSpecification.IsPaidNotPrime(mainLicense);
        }

        private string GetTextLocId()
        {
            return IsGetProExperimentEnabled() ? "NavGetProBtn" : "NavGetPrimeBtn";
        }

        private GetPrimeOrProButtonTarget GetTarget()
        {
            return IsGetProExperimentEnabled() ? GetPrimeOrProButtonTarget.GetPro : GetPrimeOrProButtonTarget.GetPrime;
        }

        private bool IsGetProExperimentEnabled()
        {
            return _productFeatureSet.Contains("UseGetProUpsellButton") == true;
        }
    }
}
