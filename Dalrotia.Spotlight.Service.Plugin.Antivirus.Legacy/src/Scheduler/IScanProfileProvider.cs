/*
 * Contract that returns scan profiles as a list in one synchronous call, with no filter or paging
 * parameters.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scheduler
{
    public interface IScanProfileProvider
    {
        List<ScanProfile> GetScanProfiles();
    }
}
