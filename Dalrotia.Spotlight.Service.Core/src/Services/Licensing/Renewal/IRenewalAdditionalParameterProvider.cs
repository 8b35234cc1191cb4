using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    /// <summary>
    /// The query parameters of a renewal: those of the action plus the licence to renew.
    /// </summary>
    public interface IRenewalAdditionalParameterProvider : IAdditionalParametersProvider
    {
    }
}
