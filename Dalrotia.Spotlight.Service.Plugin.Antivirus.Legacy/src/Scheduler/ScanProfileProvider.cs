/*
 * Reads the antivirus scan profiles over ACP and returns them as a list, registered as
 * IScanProfileProvider. The importer uses it to resolve custom scan profiles by ID.
 */
using System.Collections.Generic;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scheduler
{
    [ExportEx(typeof(IScanProfileProvider))]
    public class ScanProfileProvider : AntivirusAcpClientBase, IScanProfileProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanProfileProvider>(Component.Plugin);

        public ScanProfileProvider(IAcpMessageBroker acpMessageBroker) : base(acpMessageBroker)
        {
        }

        /// <inheritdoc />
        public List<ScanProfile> GetScanProfiles()
        {
            var profiles = new List<ScanProfile>();
            var request = Request.Create("GET", "antivirus", "/scan-profiles");
            // The callback replaces the empty list only on 200 OK, by deserializing the "data"
            // child. Any other status logs an error and leaves the list empty. The caller gets
            // whatever the callback assigned before DispatchRequestSync returned.
            DispatchRequestSync(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var dataChild = response.PayloadData.Child("data");
                        profiles = JsonConvert.DeserializeObject<List<ScanProfile>>(dataChild);
                    }
                    else
                    {
                        _logger.Error("Cannot get scan profiles from {Host} {Path}", "antivirus", "/scan-profiles");
                    }
                }
            );

            return profiles;
        }
    }
}
