/*
 * Lists the reasons a stage can be paused. Unknown comes first with the value 0, so it is also the
 * default value.
 */
namespace Dalrotia.Spotlight.Service.Core.Staging
{
    enum PauseReason
    {
        Unknown,

        UnknownLicense,

        MarketingCampaign,

        NoActiveWindowsUser,

        TrialLicense,

        RebootPending,

        CascadingIpmsDisabled
    }
}
