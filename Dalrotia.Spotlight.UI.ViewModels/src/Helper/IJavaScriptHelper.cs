/*
 * Contract for running a pingback script in a WinForms HtmlDocument. The bool result reports
 * whether the script could be run.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Newtonsoft.Json;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IJavaScriptHelper
    {
        bool TryExecutePingbackScript(HtmlDocument document, string pingbackFunctionName);
    }
}
