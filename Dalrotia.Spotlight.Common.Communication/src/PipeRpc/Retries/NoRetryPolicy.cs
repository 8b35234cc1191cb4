/*
 * Single shared policy that runs the operation exactly once and returns its result, a timeout
 * included, unchanged.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Retries
{
    public class NoRetryPolicy : ICommunicationServiceRetryPolicy
    {
        private NoRetryPolicy()
        {
        }

        public static NoRetryPolicy Instance { get; } = new NoRetryPolicy();

        public T Run<T>(Func<T> func) where T : DefaultResponse
        {
            return func();
        }
    }
}
