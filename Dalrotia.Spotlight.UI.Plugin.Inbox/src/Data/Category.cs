namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Data
{
    /// <summary>
    /// The product area an inbox message is about, as its record's MessageCategory names it;
    /// a message of any other category is Other.
    /// </summary>
    public enum Category
    {
        Other,
        Security,
        Privacy,
        Performance
    }
}
