namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// The icon of a built-in message: a fixed image or the icon of a notification type, each
    /// drawn by the template for its type.
    /// </summary>
    public interface IIconViewModel
    {
    }
}
