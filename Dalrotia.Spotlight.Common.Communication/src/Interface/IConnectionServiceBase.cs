/*
 * Declares CreateService, which the client and host connection contracts share.
 */
namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    public interface IConnectionServiceBase
    {
        ConnectionCreateServiceResponse CreateService(ConnectionCreateServiceArgs args);
    }
}
