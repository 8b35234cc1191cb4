/*
 * Two-stage contract for placing message content in a web host: the browser behavior awaits
 * SetupAsync before it calls ShowContentAsync.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Content
{
    public interface IMessageContentHost
    {
        Task SetupAsync(IWebHost host);
        Task ShowContentAsync(IWebHost host);
    }
}
