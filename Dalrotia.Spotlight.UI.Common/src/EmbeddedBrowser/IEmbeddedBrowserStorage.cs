/*
 * Contract that asynchronously supplies an embedded browser for a presenter and background color,
 * looked up by a cache key string.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;

public interface IEmbeddedBrowserStorage
{
    Task<IEmbeddedBrowser> GetAsync(ContentPresenter presenter, System.Drawing.Color backgroundColor, string cacheKey);
}
