/*
 * Picks the default page by a fixed priority. First comes a non-empty DefaultPage debug override,
 * then the embargo page when trade compliance is disabled, then the VPN feature page when that
 * experiment is active. After those come the after-install variant and then the user verification
 * page. If none of these applies, it returns None.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Utils.Development;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.DefaultPage
{
    [ExportEx(typeof(IDefaultPageLogic), IfAlreadyExported.AppendNotKeyed)]
    public class DefaultPageLogic : IDefaultPageLogic
    {
        private readonly IAfterInstallPageVariantLogic _afterInstallPageVariantLogic;
        private readonly IVpnExperimentStatus _vpnExperimentStatus;
        private readonly ITradeComplianceService _tradeCompliance;
        private readonly IUserUsComplianceStatus _userUsComplianceStatus;
        private readonly IDebugOverrides _debugOverrides;

        public DefaultPageLogic(
            IAfterInstallPageVariantLogic afterInstallPageVariantLogic,
            IVpnExperimentStatus vpnExperimentStatus,
            ITradeComplianceService tradeCompliance,
            IUserUsComplianceStatus userUsComplianceStatus,
            IDebugOverrides debugOverrides)
        {
            _afterInstallPageVariantLogic = afterInstallPageVariantLogic;
            _vpnExperimentStatus = vpnExperimentStatus;
            _tradeCompliance = tradeCompliance;
            _userUsComplianceStatus = userUsComplianceStatus;
            _debugOverrides = debugOverrides;
        }

        public Maybe<DefaultPageType> GetDefaultPageType()
        {
            // Missing or empty override strings are filtered out, so only a non-empty name reaches
            // EnumValues.TryParse.
            var overridenDefaultPage = _debugOverrides.Get<string>("DefaultPage")
                .Where(page => !string.IsNullOrEmpty(page))
                .Select(EnumValues.TryParse<DefaultPageType>);
            if (overridenDefaultPage.HasValue())
            {
                // An override beats every other rule, including the embargo check below.
                // ValueOrThrow throws with this message when no page value can be extracted.
                return overridenDefaultPage.ValueOrThrow("Failed to extract overriden page");
            }

            if (_tradeCompliance.Status.Value == TradeComplianceStatus.Disabled)
            {
                return DefaultPageType.DisabledByEmbargo;
            }

            if (_vpnExperimentStatus.IsActive())
            {
                return DefaultPageType.VpnFeature;
            }

            // GetPageVariant yields None unless the after-install page was requested on the
            // command line, so other starts fall through to the verification check.
            if (_afterInstallPageVariantLogic.GetPageVariant().TryGetValue(out var pageVariant))
            {
                return pageVariant;
            }

            if (_userUsComplianceStatus.NeedsVerification())
            {
                return DefaultPageType.UserVerificationUnknown;
            }

            return Maybe<DefaultPageType>.None;
        }
    }
}
