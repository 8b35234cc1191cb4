namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    /// <summary>
    /// IOpswatSdkService as the service's side sees it: the client end of the pipe to the worker that hosts the OPSWAT SDK; events the worker sends arrive under this type's name.
    /// </summary>
    public interface IOpswatSdkServiceClient : IOpswatSdkService
    {
    }
}
