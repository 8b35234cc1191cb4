namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    /// <summary>
    /// Aliases share values: Undefined and Unknown are 0, Online and CampaignContent 1, LocalHtml
    /// and Local 2, LocalXaml, BuiltIn and SpotlightApp 3, and Ncp 4.
    /// </summary>
    public enum ContentSource
    {
        Undefined,
        Unknown = Undefined,
        Online,
        CampaignContent = Online,
        LocalHtml,
        Local = LocalHtml,
        LocalXaml,
        BuiltIn = LocalXaml,
        SpotlightApp = LocalXaml,
        Ncp
    }
}
