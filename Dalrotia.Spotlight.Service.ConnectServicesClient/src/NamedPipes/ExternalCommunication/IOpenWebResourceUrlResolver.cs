/*
 * Resolves web addresses asynchronously: a login address from no input, and dashboard and payment
 * addresses for a given service id. Each returns a Maybe, so an address may be absent.
 */
using Dalrotia.Functional;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    public interface IOpenWebResourceUrlResolver
    {
        Task<Maybe<Uri>> ResolveLoginUrlAsync();

        Task<Maybe<Uri>> ResolveDashboardUrlAsync(string serviceId);

        Task<Maybe<Uri>> ResolvePaymentUrlAsync(string serviceId);
    }
}
