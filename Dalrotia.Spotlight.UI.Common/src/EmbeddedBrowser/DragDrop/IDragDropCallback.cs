/*
 * Managed callbacks for OLE drop-target events, each taking key state, a packed point and a by-ref
 * drop effect the handler may change.
 */
namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    public interface IDragDropCallback
    {
        bool DragEnter(object obj, uint state, long pt, ref uint effect);
        bool DragOver(uint state, long pt, ref uint effect);
        bool DragLeave();
        bool Drop(object obj, uint state, long pt, ref uint effect);
    }
}
