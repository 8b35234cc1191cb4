/*
 * Creates URL details from UrlParams, either synchronously or asynchronously.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    public interface IUrlFactory
    {
        IUrlDetails Create(UrlParams urlParams);
        Task<IUrlDetails> CreateAsync(UrlParams urlParams);
    }
}
