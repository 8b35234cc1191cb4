/*
 * Resolves a host name to its IP addresses with Dns.GetHostAddresses and returns any thrown
 * exception as the error side of a Result instead of rethrowing it.
 */
using System.Net;

using Dalrotia.Functional;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Networking
{
    [ExportEx(typeof(IDnsResolver))]
    public class DnsResolver : IDnsResolver
    {
        public Result<IPAddress[], System.Exception> GetIpAddresses(string hostName)
        {
            try
            {
                return Dns.GetHostAddresses(hostName);
            }
            catch (System.Exception e)
            {
                return e;
            }
        }
    }
}
