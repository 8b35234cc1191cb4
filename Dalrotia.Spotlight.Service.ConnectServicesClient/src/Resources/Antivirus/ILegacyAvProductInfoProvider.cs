/*
 * Looks up product info asynchronously; the Maybe can be empty, and the lock flag inside it can be
 * null.
 */
using Dalrotia.Functional;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    public interface ILegacyAvProductInfoProvider
    {
        Task<Maybe<(int productNumber, bool? isLocked)>> GetProductInfoAsync();
    }
}
