using System;
using Dalrotia.Spotlight.UI.Common.Enumerations;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    /// <summary>
    /// A finished navigation: ErrorStatus is Ok when it succeeded.
    /// </summary>
    public class NavigationCompletedEventArgs : System.EventArgs
    {
        public NavigationCompletedEventArgs(WebErrorStatus errorStatus, Uri uri)
        {
            ErrorStatus = errorStatus;
            Uri = uri;
        }

        public WebErrorStatus ErrorStatus { get; }

        public Uri Uri { get; }
    }
}
