namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// A banner shown inside a built-in message, drawn by the template for its type.
    /// </summary>
    public interface IBannerViewModel
    {
    }
}
