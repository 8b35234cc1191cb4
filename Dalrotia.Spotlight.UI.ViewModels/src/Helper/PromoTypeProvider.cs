/*
 * Chooses a promotion type from the license by checking rules in a fixed order, where the first
 * match wins. A missing, non-Pro or ad-free license gets Default, and a Prime license gets
 * Disabled. A license for which the injected IZalneTiaFeature is active gets Default. Any other
 * license gets NonIntrusive during its grace period and Default otherwise.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IPromoTypeProvider))]
    public class PromoTypeProvider : IPromoTypeProvider
    {
        private const string PromoKey = "SmartScanDonePromo";
        private readonly IZalneTiaFeature _computerBildFeature;
        private readonly ISmartScanGracePeriodLogic _gracePeriodLogic;

        public PromoTypeProvider(IZalneTiaFeature computerBildFeature, ISmartScanGracePeriodLogic gracePeriodLogic)
        {
            _computerBildFeature = computerBildFeature;
            _gracePeriodLogic = gracePeriodLogic;
        }

        public PromoType GetPromoType(LicenseInformation license)
        {
            if (license == null || !license.IsPro() || license.IsAdFree())
            {
                return PromoType.Default;
            }

            // The Prime check runs before the feature check, so a Prime license is Disabled even
            // when that feature is active.
            if (license.IsPrime())
            {
                return PromoType.Disabled;
            }

            if (_computerBildFeature.IsActive(license))
            {
                return PromoType.Default;
            }

            return _gracePeriodLogic.IsGracePeriod(license) ? PromoType.NonIntrusive : PromoType.Default;
        }
    }
}
