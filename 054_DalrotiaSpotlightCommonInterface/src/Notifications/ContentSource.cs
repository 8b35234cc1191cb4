namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    /// <summary>
    /// Zero is Undefined, the default for an unset source.
    /// </summary>
    public enum ContentSource
    {
        Undefined,
        Online,
        LocalHtml,
        LocalXaml,
        Ncp
    }
}
