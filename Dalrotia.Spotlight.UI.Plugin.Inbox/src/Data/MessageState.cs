namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Data
{
    /// <summary>
    /// The local states of an inbox message; the evaluator and the service read them upper-cased,
    /// e.g. "DELETED".
    /// </summary>
    public enum MessageState
    {
        Read,
        Unread,
        Deleted
    }
}
