/*
 * Client transport used by ClientBaseService. SendCommand addresses a remote method by host
 * service type, registration name and method name. ClientConnectionService calls IsConnected with
 * false for a plain check and with true right before sending.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Retries;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    public interface IClientCommunicationService
    {
        bool IsMaster { get; set; }
        bool IsStreamConnected { get; }
        bool IsStrictEventOrdering { get; set; }
        ICommunicationServiceRetryPolicy RetryPolicy { get; set; }
        DefaultResponse Connect(string hostServicePipeName);
        DefaultResponse Disconnect();
        bool IsConnected(bool reconnectIfConnectionLost);
        [SuppressMessage("ReSharper", "TooWideScope")]
        T SendCommand<T>(Type type, string registrationName, string methodName, DefaultArgs arguments) where T : DefaultResponse, new();
    }
}
