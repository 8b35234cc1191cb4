using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    /// <summary>
    /// The smart scan results as the JSON payload the web pages receive.
    /// </summary>
    public interface ISmartScanResultsPayloadProvider
    {
        JObject GetPayload();
    }
}
