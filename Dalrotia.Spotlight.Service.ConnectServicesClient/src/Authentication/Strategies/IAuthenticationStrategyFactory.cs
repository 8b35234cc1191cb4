/*
 * Declares how an authentication strategy is obtained: the caller passes the OAuth token container
 * it currently holds and gets back an IAuthenticationStrategy made for that container.
 */
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.CondtionAggregation;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    internal interface IAuthenticationStrategyFactory
    {
        /// <summary>
        /// The container is the only input, so anything the returned strategy needs to know about
        /// the current token must come from it.
        /// </summary>
        IAuthenticationStrategy Create(OAuthTokenContainer currentTokenContainer);
    }
}
