/*
 * Starts license verification asynchronously, given a custom login token.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Interface.Licensing
{
    public interface ILicenseVerifier
    {
        Task StartVerification(string customLoginToken);
    }
}
