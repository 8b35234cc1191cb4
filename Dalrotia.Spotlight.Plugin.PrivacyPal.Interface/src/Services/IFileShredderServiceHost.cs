namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services
{
    /// <summary>
    /// IFileShredderServiceBase as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// </summary>
    public interface IFileShredderServiceHost : IFileShredderServiceBase
    {
    }
}
