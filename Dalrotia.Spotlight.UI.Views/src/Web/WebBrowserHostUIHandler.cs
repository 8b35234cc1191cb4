using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.Views.Web
{
    /// <summary>
    /// DOCHOSTUIFLAG values the document host reports in GetHostInfo.
    /// </summary>
    [Flags]
    public enum HostUIFlags : uint
    {
        DPI_AWARE = 0x40000000
    }

    /// <summary>
    /// Document host UI handler of a Windows Forms web browser, set on each document it loads:
    /// reports Flags to the document, shows the browser's own context menu only while
    /// IsWebBrowserContextMenuEnabled is set, and keeps the browser's ObjectForScripting as the
    /// page's window.external.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class WebBrowserHostUIHandler : IDocHostUIHandler
    {
        private const int Ok = 0;
        private const int False = 1;
        private const int NotImplemented = unchecked((int)0x80004001);

        private readonly WebBrowser _browser;

        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            _browser = browser;
            _browser.Navigated += (sender, args) => SetAsUiHandler();
            _browser.DocumentCompleted += (sender, args) => SetAsUiHandler();
        }

        public HostUIFlags Flags { get; set; }

        public bool IsWebBrowserContextMenuEnabled { get; set; }

        private void SetAsUiHandler()
        {
            if (_browser.Document?.DomDocument is ICustomDoc document)
            {
                document.SetUIHandler(this);
            }
        }

        int IDocHostUIHandler.ShowContextMenu(uint id, IntPtr point, IntPtr commandTarget, IntPtr dispatch) =>
            IsWebBrowserContextMenuEnabled ? False : Ok;

        int IDocHostUIHandler.GetHostInfo(ref DocHostUiInfo info)
        {
            info.Flags = (uint)Flags;
            return Ok;
        }

        int IDocHostUIHandler.ShowUI(uint id, IntPtr activeObject, IntPtr commandTarget, IntPtr frame, IntPtr document) => False;

        int IDocHostUIHandler.HideUI() => Ok;

        int IDocHostUIHandler.UpdateUI() => Ok;

        int IDocHostUIHandler.EnableModeless(int enable) => Ok;

        int IDocHostUIHandler.OnDocWindowActivate(int activate) => Ok;

        int IDocHostUIHandler.OnFrameWindowActivate(int activate) => Ok;

        int IDocHostUIHandler.ResizeBorder(IntPtr border, IntPtr window, int isFrameWindow) => Ok;

        int IDocHostUIHandler.TranslateAccelerator(IntPtr message, IntPtr commandGroup, uint commandId) => False;

        int IDocHostUIHandler.GetOptionKeyPath(out IntPtr key, uint reserved)
        {
            key = IntPtr.Zero;
            return False;
        }

        int IDocHostUIHandler.GetDropTarget(IntPtr dropTarget, out IntPtr result)
        {
            result = IntPtr.Zero;
            return NotImplemented;
        }

        int IDocHostUIHandler.GetExternal(out object dispatch)
        {
            dispatch = _browser.ObjectForScripting;
            return dispatch == null ? False : Ok;
        }

        int IDocHostUIHandler.TranslateUrl(uint translate, IntPtr urlIn, out IntPtr urlOut)
        {
            urlOut = IntPtr.Zero;
            return False;
        }

        int IDocHostUIHandler.FilterDataObject(IntPtr dataObject, out IntPtr result)
        {
            result = IntPtr.Zero;
            return False;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DocHostUiInfo
    {
        public uint Size;
        public uint Flags;
        public uint DoubleClick;
        public IntPtr HostCss;
        public IntPtr HostNamespace;
    }

    [ComImport]
    [Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostUIHandler
    {
        [PreserveSig] int ShowContextMenu(uint id, IntPtr point, IntPtr commandTarget, IntPtr dispatch);
        [PreserveSig] int GetHostInfo(ref DocHostUiInfo info);
        [PreserveSig] int ShowUI(uint id, IntPtr activeObject, IntPtr commandTarget, IntPtr frame, IntPtr document);
        [PreserveSig] int HideUI();
        [PreserveSig] int UpdateUI();
        [PreserveSig] int EnableModeless(int enable);
        [PreserveSig] int OnDocWindowActivate(int activate);
        [PreserveSig] int OnFrameWindowActivate(int activate);
        [PreserveSig] int ResizeBorder(IntPtr border, IntPtr window, int isFrameWindow);
        [PreserveSig] int TranslateAccelerator(IntPtr message, IntPtr commandGroup, uint commandId);
        [PreserveSig] int GetOptionKeyPath(out IntPtr key, uint reserved);
        [PreserveSig] int GetDropTarget(IntPtr dropTarget, out IntPtr result);
        [PreserveSig] int GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object dispatch);
        [PreserveSig] int TranslateUrl(uint translate, IntPtr urlIn, out IntPtr urlOut);
        [PreserveSig] int FilterDataObject(IntPtr dataObject, out IntPtr result);
    }

    [ComImport]
    [Guid("3050f3f0-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICustomDoc
    {
        void SetUIHandler(IDocHostUIHandler handler);
    }
}
