/*
 * Builds an ISecureApiService for a class resource type, tied to the single OAuth token passed in.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure
{
    internal interface ISecureApiServiceFactory
    {
        ISecureApiService<T> CreateForFixedToken<T>(OAuthToken token) where T : class;
    }
}
