namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    /// <summary>
    /// IAntivirusSchedulerServiceBase as its UI (client) side sees it. The UI's end of the pipe contract: events the service sends arrive under this type's name.
    /// </summary>
    public interface IAntivirusSchedulerServiceClient : IAntivirusSchedulerServiceBase
    {
    }
}
