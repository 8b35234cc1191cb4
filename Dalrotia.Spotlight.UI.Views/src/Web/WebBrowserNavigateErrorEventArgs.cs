using System;

namespace Dalrotia.Spotlight.UI.Views.Web
{
    /// <summary>
    /// A navigation of the web browser that failed: the address, the frame it was meant for and
    /// the HTTP or browser status code.
    /// </summary>
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode)
        {
            Url = url;
            Frame = frame;
            StatusCode = statusCode;
        }

        public string Url { get; }

        public string Frame { get; }

        public int StatusCode { get; }
    }
}
