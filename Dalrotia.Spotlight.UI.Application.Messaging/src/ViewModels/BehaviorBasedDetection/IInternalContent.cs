/*
 * Exposes read-only title and subtitle strings for behavior-detection content.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.BehaviorBasedDetection
{
    public interface IInternalContent
    {
        string Title { get; }
        string Subtitle { get; }
    }
}
