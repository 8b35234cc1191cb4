/*
 * Provides the profile resource: GetProfileAsync fetches it as a Maybe, Refresh takes no arguments
 * and returns nothing, and UpdatesFeed is an observable stream of profile resources.
 */
using Dalrotia.Functional;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Interface.Connect;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User
{
    using System;

    public interface IProfileResourceProvider
    {
        IObservable<Resource<ProfileInfoData>> UpdatesFeed { get; }

        Task<Maybe<Resource<ProfileInfoData>>> GetProfileAsync();

        void Refresh();
    }
}
