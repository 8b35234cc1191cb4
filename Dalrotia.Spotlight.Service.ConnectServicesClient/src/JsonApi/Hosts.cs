/*
 * Names the hosts a request can target as string constants; being const, the values are compiled
 * into every caller.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
    public static class Hosts
    {
        public const string Backend = "backend";
        public const string Launcher = "launcher";
        public const string Antivirus = "antivirus";
        public const string AntivirusProxy = "launcher.proxy.antivirus";
    }
}
