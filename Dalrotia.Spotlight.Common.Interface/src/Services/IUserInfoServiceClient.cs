namespace Dalrotia.Spotlight.Common.Interface.Services
{
    /// <summary>
    /// IUserInfoServiceBase as its UI (client) side sees it. The UI's end of the pipe contract: events the service sends arrive under this type's name.
    /// </summary>
    public interface IUserInfoServiceClient : IUserInfoServiceBase
    {
    }
}
