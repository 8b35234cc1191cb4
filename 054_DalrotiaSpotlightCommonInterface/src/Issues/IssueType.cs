namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Implicit numbering; adding a member in the middle shifts the numbers of later ones.
    /// </summary>
    public enum IssueType
    {
        Malware,
        JunkFiles,
        RegistryIssues,
        StartupIssues,
        BrowserCookies,
        PrivacySettings,
        UnsecureWifi,
        Dummy,
        OutdatedSoftware,
        BrowserCredentials,
        IdentityAssistantInactive,
        DalrotiaFirewallDisabled
    }
}
