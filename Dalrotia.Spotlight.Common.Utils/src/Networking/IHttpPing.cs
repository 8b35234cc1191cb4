using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils.Networking
{
    /// <summary>
    /// Asynchronous connectivity check that yields true or false.
    /// </summary>
    public interface IHttpPing
    {
        /// <summary>
        /// Perform a Ping to a given url asynchronously.
        /// </summary>
        Task<bool> PingAsync();
    }
}
