/*
 * Describes what an embedded browser shows: its URL, event handler and script bridge, plus a
 * settable rendered flag that raises property-change notifications.
 */
using System;
using System.ComponentModel;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public interface IEmbeddedBrowserContent : INotifyPropertyChanged
    {
        Uri Url { get; }

        IHtmlEventsHandler EventsHandler { get; }

        IHtmlBridge ObjectForScripting { get; }

        bool IsContentRendered { get; set; }
    }
}
