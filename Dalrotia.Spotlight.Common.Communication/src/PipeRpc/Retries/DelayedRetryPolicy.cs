/*
 * Retries an operation while it reports a timeout, waiting on the awaiter between attempts, and
 * returns the last result whatever it is.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Retries
{
    public class DelayedRetryPolicy : ICommunicationServiceRetryPolicy
    {
        private readonly uint _maxRetries;
        private readonly IDelayAwaiter _awaiter;

        public DelayedRetryPolicy(uint maxRetries, IDelayAwaiter awaiter)
        {
            _maxRetries = maxRetries;
            _awaiter = awaiter;
        }

        public T Run<T>(Func<T> func) where T : DefaultResponse
        {
            ulong i = 0;
            _awaiter.Reset();

            T result;

            // Allows up to maxRetries + 1 calls. With maxRetries 2 and three timeouts, func runs
            // three times with delays before the second and third, and the third Timeout result is
            // returned; maxRetries 0 means a single call.
            do
            {
                if (i > 0)
                {
                    _awaiter.Delay();
                }

                result = func();

                if (result.Response != EResponse.Timeout)
                {
                    break;
                }

                i++;
            } while (i <= _maxRetries);
            

            return result;
        }
    }
}
