namespace Dalrotia.Spotlight.Service.Core.Utils
{
    /// <summary>
    /// Authorizes this process and the processes signed by the maker.
    /// </summary>
    public interface IAuthenticodeProcessAuthorizationService : IProcessAuthorizationService
    {
    }
}
