/*
 * Plain event payload classes, each derived from System.EventArgs with public settable properties
 * and no logic of their own. Most values are raw strings, except the bool IsVisible. Nothing
 * checks them, so any string may arrive null or empty.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.EventArgs
{
    public class CloseHtmlViewEventArgs : System.EventArgs
    {

        public string Info { get; set; }
    }

    public class HtmlErrorEventArgs : System.EventArgs
    {
        public string Error { get; set; }
    }

    public class HtmlTelemetryEventArgs : System.EventArgs
    {
        public string EventName { get; set; }
        /// <summary>
        /// Attributes is one string, not a collection, so any structure inside it is up to the code
        /// that raises and handles the event.
        /// </summary>
        public string Attributes { get; set; }
    }

    public class HtmlLogEventArgs : System.EventArgs
    {
        public string Level { get; set; }

        public string Message { get; set; }
    }
    
    public class HtmlConfigurationEventArgs : System.EventArgs
    {
        public string Name { get; set; }
        
        public string Value { get; set; }
    }

    public class TitlebarVisibilityEventArgs : System.EventArgs
    {
        public bool IsVisible { get; set; }
    }

    public class OpenPlansPageEventArgs : System.EventArgs
    {
        public string  Url { get; set; }
    }
}
