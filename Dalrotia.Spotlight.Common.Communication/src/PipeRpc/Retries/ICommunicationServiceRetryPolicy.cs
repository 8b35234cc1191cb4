/*
 * Runs a call that produces a response under a retry policy and returns that response.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Retries
{
    public interface ICommunicationServiceRetryPolicy
    {
        T Run<T>(Func<T> func) where T : DefaultResponse;
    }
}
