/*
 * A drop-target callback that can register itself for a parent window through an IDragDropState.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    public interface IEmbeddedBrowserDropTarget : IDragDropCallback
    {
        bool Register(IntPtr hwndParent, IDragDropState state);
    }
}
