/*
 * Subscribes a managed sink to a COM HTML document's DHTMLDocumentEvents2 connection point and
 * sends every document event through a single OnEvent delegate. The constructor finds the
 * connection point and calls Advise, so events can arrive as soon as construction ends. Dispose
 * calls Unadvise and releases the connection point. Each interface method passes its own name and
 * the event object to FireEvent, which hands them to OnEvent. Callbacks declared bool return the
 * handler's answer, or false when no handler is attached; void callbacks drop it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.UI.Views.Web
{
    /// <summary>
    /// With no generated class interface, COM clients reach this object only through the interfaces
    /// it implements, here the event interface it is advised with.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal class IHtmlEvents : IDisposable, DHTMLDocumentEvents2
    {
#pragma warning disable CS0169
#pragma warning disable CS0414
        private readonly System.Runtime.InteropServices.ComTypes.IConnectionPoint _icp;
        private object _doc;
        /// <summary>
        /// A value of -1 marks the sink as not advised; Dispose tests it before calling Unadvise.
        /// </summary>
        private int _cookie = -1;
#pragma warning restore CS0169
#pragma warning restore CS0414

        /// <summary>
        /// The document must implement IConnectionPointContainer, otherwise
        /// InvalidOperationException is thrown before any subscription is made.
        /// </summary>
        public IHtmlEvents(object doc)
        {
            _doc = doc;
            var cpc = _doc as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            if (cpc == null)
            {
                throw new InvalidOperationException("Document is not a IConnectionPointContainer");
            }
            // The event interface's GUID selects which of the document's connection points to
            // attach to.
            var docEventsGuid = typeof(DHTMLDocumentEvents2).GUID;
            cpc.FindConnectionPoint(ref docEventsGuid, out _icp);
            // Advise registers this object as the sink and returns the cookie that Unadvise later
            // needs.
            _icp.Advise(this, out _cookie);
        }

        /// <summary>
        /// Resetting the cookie makes a second call do nothing, so Dispose can be called more than
        /// once.
        /// </summary>
        public void Dispose()
        {
            if (_cookie != -1)
            {
                _icp.Unadvise(_cookie);
                Marshal.ReleaseComObject(_icp);
            }
            _cookie = -1;
        }

        /// <summary>
        /// The string is the name of the callback that fired, such as "onclick".
        /// </summary>
        public event Func<string, IHTMLEventObj, bool> OnEvent;

        /// <summary>
        /// CallerMemberName fills eventName with the calling method's name, so no callback has to
        /// pass a literal. Copying OnEvent to a local means a handler that unsubscribes between the
        /// null check and the call cannot cause a NullReferenceException. With several handlers
        /// subscribed, only the last one's return value is used.
        /// </summary>
        private bool FireEvent(IHTMLEventObj e, [CallerMemberName]string eventName = null)
        {
            var onEvent = OnEvent;
            return onEvent?.Invoke(eventName, e) ?? false;
        }

        public bool onhelp(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool onclick(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool ondblclick(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        /// <summary>
        /// The handler's return value is dropped here because this event method returns void.
        /// </summary>
        public void onkeydown(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onkeyup(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public bool onkeypress(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public void onmousedown(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onmousemove(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onmouseup(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onmouseout(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onmouseover(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onreadystatechange(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public bool onbeforeupdate(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public void onafterupdate(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public bool onrowexit(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public void onrowenter(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public bool ondragstart(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool onselectstart(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool onerrorupdate(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool oncontextmenu(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool onstop(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public void onrowsdelete(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onrowsinserted(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void oncellchange(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onpropertychange(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void ondatasetchanged(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void ondataavailable(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void ondatasetcomplete(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onbeforeeditfocus(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onselectionchange(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public bool oncontrolselect(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool onmousewheel(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public void onfocusin(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onfocusout(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void onactivate(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public void ondeactivate(IHTMLEventObj evtObj)
        {
            FireEvent(evtObj);
        }

        public bool onbeforeactivate(IHTMLEventObj evtObj)
        {
            return FireEvent(evtObj);
        }

        public bool onbeforedeactivate(IHTMLEventObj evtObj)
        {
            // As with the other bool callbacks, false is returned when no handler is subscribed.
            return FireEvent(evtObj);
        }
        
    }
}
