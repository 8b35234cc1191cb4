/*
 * Value type describing a blocked application; as a struct, it is copied into each view model that
 * receives it. PreviousTrustLevel may be null.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked
{
    public struct BlockedApplication
    {
        public string DetectionId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public TrustLevel CurrentTrustLevel { get; set; }
        public TrustLevel? PreviousTrustLevel { get; set; }
        public bool ApplicationChanged { get; set; }
        public enum TrustLevel
        {
            Trusted,
            Unknown
        }
    }
}
