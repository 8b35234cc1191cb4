/*
 * Supplies the exponential backoff awaiter that spaces out retried web requests, such as the token
 * attempts in OAuthenticator.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    [ExportEx(typeof(IWebRequestDelayFactory))]
    internal class DefaultWebRequestDelayFactory : IWebRequestDelayFactory
    {
        private readonly IDelayAwaiterFactory _factory;

        public DefaultWebRequestDelayFactory(IDelayAwaiterFactory factory)
        {
            _factory = factory;
        }

        public IDelayAwaiter CreateAwaiter()
        {
            // The three durations (3 seconds, 10 minutes and 500 milliseconds) are passed by
            // position, so their roles follow the parameter order of
            // CreateExponentialBackoffDelay.
            return _factory.CreateExponentialBackoffDelay
                                 (
                                  TimeSpan.FromSeconds(3),
                                  TimeSpan.FromMinutes(10),
                                  TimeSpan.FromMilliseconds(500)
                                 );
        }
    }
}
