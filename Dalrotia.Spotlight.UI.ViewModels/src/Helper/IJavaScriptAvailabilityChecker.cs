/*
 * Contract that checks asynchronously whether JavaScript runs in a WinForms HtmlDocument, using a
 * receiver that reports pingbacks from the page.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IJavaScriptAvailabilityChecker
    {
        Task<bool> CheckAsync(IJavaScriptPingbackReceiver pingbackReceiver, HtmlDocument document);
    }
}
