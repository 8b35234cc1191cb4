/*
 * Produces the ACP request that starts a full scan by posting a fixed JSON body to the "antivirus"
 * target at /scheduler-jobs.
 */
using Dalrotia.Spotlight.Common.Interface.Acp;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    internal sealed class ExternalAvScanRequestFactory : IExternalAvRequestFactory
    {
        public Request Create()
        {
            // The body serializes as data.type "run-scheduler-job" with attributes id 1,
            // splintered "full" and flag true; a new string is built on every call.
            return new Request("antivirus",
                               "/scheduler-jobs",
                               JsonConvert.SerializeObject(new { data = new { type = "run-scheduler-job", attributes = new { id = 1, splintered = "full", flag = true } } }));
        }
    }
}
