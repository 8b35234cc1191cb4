/*
 * Carries the URL type the embedded upsell flow was opened with, for subscribers to the Started
 * event.
 */
using System;

using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    public class EmbeddedUpsellFlowStartedEventArgs : EventArgs
    {
        public EmbeddedUpsellFlowStartedEventArgs(UrlType urlType)
        {
            UrlType = urlType;
        }

        public UrlType UrlType { get; }
    }
}
