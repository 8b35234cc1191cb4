using System;
using Dalrotia.Spotlight.UI.Common.EventArgs;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    /// <summary>
    /// Interface to handle javaScript events from HTML view.
    /// All methods and properties would be exposed for javaScript under
    /// objectForScripting property name. 'ObjectForScripting_External' is default name.
    /// And should be invoked under 'window.external.*'. Where '*' is any public member.
    /// </summary>
    public interface IHtmlBridge : IDisposable
    {
        event EventHandler<CloseHtmlViewEventArgs> CloseHtmlView;
        event EventHandler<HtmlErrorEventArgs> HtmlErrorReceived;
        event EventHandler<HtmlTelemetryEventArgs> TelemetryEvent;
        event EventHandler<HtmlLogEventArgs> LogEvent;
        event EventHandler<HtmlConfigurationEventArgs> ConfigurationChanged;
        event EventHandler<TitlebarVisibilityEventArgs> TitlebarVisibilityChanged;
        event EventHandler<OpenPlansPageEventArgs> OpenPlansPageRequested;
        /// <summary>
        /// hostName is the name the bridge is exposed under in script.
        /// </summary>
        string GetInitializationScript(string hostName);
    }
}
