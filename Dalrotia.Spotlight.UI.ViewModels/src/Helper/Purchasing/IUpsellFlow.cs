/*
 * Contract for the upsell purchase flow, started either from a UrlSource with an optional module
 * and extra parameters or from prepared UrlParams. ShowSupportPageCommand and ShowTrialCommand use
 * the first overload, where module and extra parameters default to null.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using Prism.Events;
using Serilog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    public interface IUpsellFlow
    {
        Task<PurchaseFlowResult> RunAsync(UrlSource source, string module = null, IReadOnlyDictionary<string, string> additionalParameters = null);
        Task<PurchaseFlowResult> RunAsync(UrlParams urlParams);
    }
}
