/*
 * Client contract that ClientConnectionService implements: connect with or without a timeout and
 * token, disconnect, and raise Connected after a successful connect.
 */
using System;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    public interface IConnectionServiceClient : IConnectionServiceBase, IDisposable
    {
        event EventHandler Connected;
        bool IsConnected { get; }
        DefaultResponse Connect();
        DefaultResponse Connect(TimeSpan timeout, CancellationToken token);
        DefaultResponse Disconnect();
    }
}
