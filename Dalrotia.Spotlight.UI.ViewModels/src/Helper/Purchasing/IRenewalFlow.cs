/*
 * Contract for the renewal purchase flow. It takes a read-only dictionary of string parameters and
 * returns a PurchaseFlowResult, which tells whether the license was updated.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using Serilog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    public interface IRenewalFlow
    {
        Task<PurchaseFlowResult> RunAsync(IReadOnlyDictionary<string, string> parameters);
    }
}
