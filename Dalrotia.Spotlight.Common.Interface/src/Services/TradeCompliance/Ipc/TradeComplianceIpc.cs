/*
 * Serializable IPC payloads for trade compliance. Argument types carry a feature name, a status,
 * or both, for change notices and queries, and response types return a status. Three response
 * classes share the same single Status member and differ only by type.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc
{
    [Serializable]
    public class FeatureStatusChangedArgs : DefaultArgs
    {
        public string FeatureName { get; set; }
        public TradeComplianceStatus Status { get; set; }
    }

    [Serializable]
    public class GetFeatureStatusArgs : DefaultArgs
    {
        public string FeatureName { get; set; }
    }

    [Serializable]
    public class GetFeatureStatusResponse : DefaultResponse
    {
        public TradeComplianceStatus Status { get; set; }
    }

    [Serializable]
    public class GetStatusResponse : DefaultResponse
    {
        public TradeComplianceStatus Status { get; set; }
    }

    [Serializable]
    public class StatusChangedArgs : DefaultArgs
    {
        public TradeComplianceStatus Status { get; set; }
    }

    [Serializable]
    public class TradeComplianceGetStatusResponse : DefaultResponse
    {
        public TradeComplianceStatus Status { get; set; }
    }
}
