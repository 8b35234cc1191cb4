namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// The local step of the URL extractor's chain of builders.
    /// </summary>
    public interface ILocalUriBuilder : IUriBuilder
    {
    }
}
