using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    /// <summary>
    /// Supplies URL parameters for cascading messages, typed as a staging response.
    /// </summary>
    public interface ICascadingMessagesUrlParamsServiceBase
    {
        StagingGetUrlParametersResponse GetUrlParameters();
    }
}
