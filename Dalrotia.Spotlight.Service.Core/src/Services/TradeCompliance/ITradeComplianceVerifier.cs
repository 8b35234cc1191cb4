/*
 * Exposes a verifier's status as a reactive property. The verifier is IDisposable, so whoever
 * holds it disposes it after use.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    public interface ITradeComplianceVerifier : IDisposable
    {
        IReactiveProperty<TradeComplianceStatus> Status { get; }
    }
}
