/*
 * Stores one profile resource: Write saves it, and TryRead returns it as a Maybe, which is empty
 * when nothing is read.
 */
using Dalrotia.Functional;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User
{
    internal interface IProfileCache
    {
        Maybe<Resource<ProfileInfoData>> TryRead();

        void Write(Resource<ProfileInfoData> profile);
    }
}
