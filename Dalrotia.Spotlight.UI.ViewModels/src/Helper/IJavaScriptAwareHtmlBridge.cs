/*
 * HTML bridge that can also test a WinForms HtmlDocument for working JavaScript, and that is
 * disposable.
 */
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IJavaScriptAwareHtmlBridge : IHtmlBridge, IDisposable
    {
        Task<bool> IsJavascriptAvailableAsync(HtmlDocument document);
    }
}
