/*
 * String constants that name event types. Each value matches its constant name, except that the
 * Ipm entries use upper-case IPM; for example, IpmClicked holds "IPMClicked". Any comparison
 * against these values needs that exact casing.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR
{
    public static class EventTypes
    {
        public const string Install = "Install";
        public const string Uninstall = "Uninstall";
        public const string Heartbeat = "Heartbeat";
        public const string AppOpen = "AppOpen";
        public const string FeatureUsed = "FeatureUsed";
        public const string FeatureOpen = "FeatureOpen";
        public const string CustomerFeedback = "CustomerFeedback";
        public const string IpmClicked = "IPMClicked";
        public const string IpmShown = "IPMShown";
        public const string FeatureScheduled = "FeatureScheduled";
    }
}
