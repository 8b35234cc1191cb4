/*
 * Exposes three read-only domain strings: backend, download and update.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration
{
    public interface IDomainProvider
    {
        string BackendDomain { get; }

        string DownloadDomain { get; }

        string UpdateDomain { get; }
    }
}
