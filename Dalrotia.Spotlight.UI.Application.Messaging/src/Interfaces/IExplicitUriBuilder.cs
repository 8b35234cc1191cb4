namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// The explicit step of the URL extractor's chain of builders.
    /// </summary>
    public interface IExplicitUriBuilder : IUriBuilder
    {
    }
}
