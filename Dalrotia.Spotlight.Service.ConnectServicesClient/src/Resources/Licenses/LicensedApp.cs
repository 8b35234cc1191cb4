/*
 * Pairs an app with its license as an immutable value: both are set once in the constructor and
 * only read afterwards.
 */
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Licenses
{
    public class LicensedApp
    {
        public LicensedApp(App app, LicenseBase license)
        {
            App = app;
            License = license;
        }

        public App App { get; }
        public LicenseBase License { get; }
    }
}
