namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    /// <summary>
    /// IEndpointProtectionInstallerServiceBase as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// </summary>
    public interface IEndpointProtectionInstallerServiceHost : IEndpointProtectionInstallerServiceBase
    {
    }
}
