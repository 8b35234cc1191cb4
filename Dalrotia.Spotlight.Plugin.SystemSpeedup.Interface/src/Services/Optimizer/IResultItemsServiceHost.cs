namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    /// <summary>
    /// IResultItemsServiceBase as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// </summary>
    public interface IResultItemsServiceHost : IResultItemsServiceBase
    {
    }
}
