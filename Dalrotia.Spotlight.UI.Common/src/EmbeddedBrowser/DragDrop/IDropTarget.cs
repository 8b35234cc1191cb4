/*
 * Declares the COM IDropTarget interface so a managed object can be handed to OLE as a drop
 * target.
 */
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    /// <summary>
    /// Interface wrapper for IDropTarget COM object
    /// </summary>
    [ComImport, Guid("00000122-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDropTarget
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT as uint instead of throwing; pt packs the POINTL
        /// coordinates into one 64-bit value, and effect is written back to the source.
        /// </summary>
        [PreserveSig] uint DragEnter([In, MarshalAs(UnmanagedType.Interface)] object dataObj, uint state, long pt, ref uint effect);
        [PreserveSig] uint DragOver(uint state, long pt, ref uint effect);
        [PreserveSig] uint DragLeave();
        [PreserveSig] uint Drop([In, MarshalAs(UnmanagedType.Interface)] object dataObject, uint state, long pt, ref uint effect);
    }
}
