using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    /// <summary>
    /// Holds the drop target of the browser's content window in place of the browser's own, so
    /// nothing dropped on a page (a file, a link) makes the embedded browser open it: every drag
    /// is answered with no drop effect.
    /// </summary>
    [ExportEx(typeof(IEmbeddedBrowserDropTarget))]
    internal sealed class EmbeddedBrowserDropTarget : IEmbeddedBrowserDropTarget
    {
        private const string ContentWindowClassName = "Chrome_RenderWidgetHostHWND";
        private const uint NoDropEffect = 0;

        /// <summary>
        /// On the content window once the browser has made it, else on the browser window itself.
        /// </summary>
        public bool Register(IntPtr hwndParent, IDragDropState state)
        {
            var contentWindow = state.FindWindow(hwndParent, ContentWindowClassName);
            return state.Enable(contentWindow != IntPtr.Zero ? contentWindow : hwndParent, this);
        }

        public bool DragEnter(object obj, uint state, long pt, ref uint effect)
        {
            effect = NoDropEffect;
            return true;
        }

        public bool DragOver(uint state, long pt, ref uint effect)
        {
            effect = NoDropEffect;
            return true;
        }

        public bool DragLeave() => true;

        public bool Drop(object obj, uint state, long pt, ref uint effect)
        {
            effect = NoDropEffect;
            return true;
        }
    }
}
