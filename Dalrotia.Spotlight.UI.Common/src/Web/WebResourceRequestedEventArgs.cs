using System;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    /// <summary>
    /// A resource request the web host lets the application answer: a handler that sets Response
    /// serves it, otherwise the request goes on to its address.
    /// </summary>
    public class WebResourceRequestedEventArgs : System.EventArgs
    {
        public WebResourceRequestedEventArgs(Uri uri, WebResourceContext webResourceContext)
        {
            Request = new WebResourceRequest(uri);
            WebResourceContext = webResourceContext;
        }

        public WebResourceRequest Request { get; }

        public WebResourceContext WebResourceContext { get; }

        public WebResourceResponse Response { get; set; }
    }

    public class WebResourceRequest
    {
        public WebResourceRequest(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
