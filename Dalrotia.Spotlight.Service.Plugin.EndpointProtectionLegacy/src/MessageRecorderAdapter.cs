/*
 * Adapts the SDK MessageRecorder, built over an EppClient, to IEpSdkMessageRecorder. The no-UAC
 * send maps to the base RunAsTrusted and the single-UAC send to RunAsAdmin, each called with null
 * and returning that result.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal class MessageRecorderAdapter : MessageRecorder, IEpSdkMessageRecorder
    {
        public MessageRecorderAdapter(EppClient client) : base(client)
        {
        }

        public bool SendCallsWithoutUacForTrustedClients(JObject obj)
        {
            return RunAsTrusted(null);
        }

        public bool SendCallsWithOnlyOneUac(JObject obj)
        {
            return RunAsAdmin(null);
        }
    }
}
