using Dalrotia.Spotlight.Common.Utils.Networking.Url;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    /// <summary>
    /// The query parameters every URL opened from an in-product message gets.
    /// </summary>
    public interface IDefaultNcpQueryParametersProvider : IQueryParametersProvider
    {
    }
}
