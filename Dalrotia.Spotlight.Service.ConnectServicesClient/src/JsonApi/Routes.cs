/*
 * Holds path strings for the API: unversioned paths at the top level and versioned ones under the
 * nested V2 class. Both levels define OAuth, Ping, Resources and AppEvents, so the version is
 * chosen by qualifying the name; for example, Routes.Ping gives "/ping", while Routes.V2.Ping
 * gives "/v2/ping".
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
    public static class Routes
    {
        /// <summary>
        /// Every path at both levels starts with a slash, so it joins directly onto a base address
        /// that has no trailing slash.
        /// </summary>
        public const string OAuth = "/oauth";
        public const string Ping = "/ping";
        public const string Resources = "/resources";
        public const string Profiles = "/profiles";
        public const string AppStatuses = "/app-statuses";
        public const string Notifications = "/notifications";
        public const string AppEvents = "/app-events";
        /// <summary>
        /// Each path here carries its own /v2 prefix; joining one to a base that already ends in
        /// /v2 would repeat that segment.
        /// </summary>
        public static class V2
        {
            public const string DeviceLicenses = "/v2/device-licenses";
            public const string Devices = "/v2/devices";
            public const string DeviceEvents = "/v2/device-events";
            public const string MyDevice = "/v2/my-device";
            public const string Apps = "/v2/apps";
            public const string AppInstances = "/v2/app-instances";
            public const string Actions = "/v2/actions";
            public const string Users = "/v2/users";
            public const string Me = "/v2/me";
            public const string Licenses = "/v2/licenses";
            public const string Ipms = "/v2/ipms";
            public const string OAuth = "/v2/oauth";
            public const string Ping = "/v2/ping";
            public const string Resources = "/v2/resources";
            public const string PaymentUrls = "/v2/payment-urls";
            public const string DashboardUrls = "/v2/dashboard-urls";
            /// <summary>
            /// The path is written afterinstall-urls, with no hyphen between after and install,
            /// even though the constant name splits the words.
            /// </summary>
            public const string AfterInstallUrls = "/v2/afterinstall-urls";
            public const string Counters = "/v2/counters";
            /// <summary>
            /// The constant name is singular, but the path it holds is the plural ab-tests.
            /// </summary>
            public const string AbTest = "/v2/ab-tests";
            public const string AbAssignments = "/v2/ab-assignments";
            public const string AppEvents = "/v2/app-events";
        }
    }
}
