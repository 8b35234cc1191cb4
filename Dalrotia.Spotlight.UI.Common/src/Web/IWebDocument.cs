/*
 * Wraps an optional WinForms HtmlDocument with a flag that says whether one is present.
 */
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    public interface IWebDocument
    {
        bool HasDocument { get; }
        HtmlDocument? Document { get; }
    }
}
