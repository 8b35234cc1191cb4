using Dalrotia.Spotlight.Common.Utils.Networking.Url;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    /// <summary>
    /// The query parameters that identify one in-product message where it is shown.
    /// </summary>
    internal interface IIpmIdentifierQueryParamsProvider : IQueryParametersProvider
    {
    }
}
