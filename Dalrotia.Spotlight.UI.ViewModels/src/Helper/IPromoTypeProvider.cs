/*
 * Maps a license to how promotions are shown: by default, non-intrusively, or not at all.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IPromoTypeProvider
    {
        PromoType GetPromoType(LicenseInformation license);
    }

    public enum PromoType
    {
        Default,
        NonIntrusive,
        Disabled
    }
}
