namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// The online step of the URL extractor's chain of builders.
    /// </summary>
    public interface IOnlineUriBuilder : IUriBuilder
    {
    }
}
