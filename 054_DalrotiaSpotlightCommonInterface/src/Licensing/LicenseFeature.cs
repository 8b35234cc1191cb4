namespace Dalrotia.Spotlight.Common.Interface.Licensing
{
    /// <summary>
    /// Zero is Unknown; the values are pinned explicitly.
    /// </summary>
    public enum LicenseFeature : int
    {
        Unknown = 0,
        Antivirus = 1,
        SoftwareUpdater = 2,
        Optimizer = 3,
        PrivacyScanner = 4,
        BreachMonitor = 5,
        Firewall = 6,
        GameBooster = 7,
        Vpn = 8
    }
}
