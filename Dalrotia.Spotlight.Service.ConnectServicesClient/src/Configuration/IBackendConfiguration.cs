/*
 * Supplies three base addresses as Uri values: a general one, a V1 one, and one named Acns.
 */
using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    public interface IBackendConfiguration
    {
        Uri BaseUri { get; }
        Uri BaseV1Uri { get; }
        Uri AcnsUri { get; }
    }
}
