/*
 * Read-only localized texts for a detection item: malware type, malware information and
 * notification header.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IDetectionItemLocalizer
    {
        string MalwareType { get; }
        string MalwareInfo { get; }
        string NotificationHeader { get; }
    }
}
