/*
 * Resolves a host name, returning addresses or an Exception in a Result.
 */
using System;
using System.Net;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Networking
{
    public interface IDnsResolver
    {
        Result<IPAddress[], Exception> GetIpAddresses(string hostName);
    }
}
