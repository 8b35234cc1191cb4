/*
 * JavaScript-aware HTML bridge that also raises Executed with ExecutedHtmlEventArgs.
 */
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;
using System;
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IMessagingHtmlBridge : IJavaScriptAwareHtmlBridge
    {
        event EventHandler<ExecutedHtmlEventArgs> Executed;
    }
}
