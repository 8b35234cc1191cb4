/*
 * Builds app instance managers, either bound to a given token or in a default form.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances
{
    internal interface IAppInstanceResourceManagerFactory
    {
        IAppInstanceResourceManager CreateForToken(OAuthToken token);

        IAppInstanceResourceManager CreateDefault();
    }
}
