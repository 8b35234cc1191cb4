namespace Dalrotia.Spotlight.UI.Common.Url
{
    public enum UrlSource
    {
        None,
        GetSupport,
        GetPrime,
        GetPro,
        StartTrial,
        SmartScan,
        Optimizer,
        Tile,
        Updater,
        Vpn,
        Renewal,
        MonthlyToYearly,
        Antivirus,
        AvProIpm,
        GameBooster,
        Onboarding,
        IdentityAssistant,
        Ncp,
    }
}
