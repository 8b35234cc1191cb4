using System;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    /// <summary>
    /// A navigation the web host is about to start; a handler that sets Cancel stops it.
    /// </summary>
    public class NavigationStartingEventArgs : System.EventArgs
    {
        public NavigationStartingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }

        public bool Cancel { get; set; }
    }
}
