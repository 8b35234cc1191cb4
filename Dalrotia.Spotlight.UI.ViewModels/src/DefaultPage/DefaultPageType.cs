/*
 * The kinds of default page, from the VPN feature page to the onboarding upsell.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.DefaultPage
{
    public enum DefaultPageType
    {
        VpnFeature,
        AfterInstallPage,
        SwuAfterInstallPage,
        VpnAfterInstallPage,
        SpeedupAfterInstallPage,
        DisabledByEmbargo,
        UserVerificationUnknown,
        OnboardingUpsell
    }
}
