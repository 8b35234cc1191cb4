using System.Runtime.InteropServices;

// The MSHTML interfaces the web content control uses, declared with the members it calls. The
// vtable interfaces keep their native slot order: _VtblGap methods stand for the slots skipped.
namespace Dalrotia.Spotlight.UI.Views.Web
{
    [ComImport]
    [Guid("3050f1ff-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLElement
    {
        void _VtblGap1_1();

        [return: MarshalAs(UnmanagedType.Struct)]
        object GetAttribute([MarshalAs(UnmanagedType.BStr)] string attributeName, int flags = 0);

        void _VtblGap2_5();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetTagName();
    }

    [ComImport]
    [Guid("3050f32d-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLEventObj
    {
        IHTMLElement GetSrcElement();

        void _VtblGap1_1();

        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool GetCtrlKey();

        void _VtblGap2_1();

        void SetReturnValue([MarshalAs(UnmanagedType.Struct)] object value);

        void _VtblGap3_1();

        void SetCancelBubble([MarshalAs(UnmanagedType.VariantBool)] bool value);

        void _VtblGap4_1();

        IHTMLElement GetFromElement();

        IHTMLElement GetToElement();

        void _VtblGap5_1();

        int GetKeyCode();
    }

    [ComImport]
    [Guid("3050f25a-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLSelectionObject
    {
        void _VtblGap1_3();

        /// <summary>
        /// The selection type: "None", "Text" or "Control".
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetType();
    }

    [ComImport]
    [Guid("332c4425-26cb-11d0-b483-00c04fd90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLDocument2
    {
        void _VtblGap1_14();

        IHTMLSelectionObject GetSelection();
    }

    [ComImport]
    [Guid("3050f28b-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLScriptElement
    {
        void _VtblGap1_6();

        void SetText([MarshalAs(UnmanagedType.BStr)] string text);

        void _VtblGap2_6();

        void SetType([MarshalAs(UnmanagedType.BStr)] string type);
    }

    /// <summary>
    /// The document's event interface (HTMLDocumentEvents2), called through IDispatch by the ids
    /// below.
    /// </summary>
    [ComImport]
    [Guid("3050f613-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DHTMLDocumentEvents2
    {
        [DispId(-2147418102)] bool onhelp(IHTMLEventObj evtObj);
        [DispId(-600)] bool onclick(IHTMLEventObj evtObj);
        [DispId(-601)] bool ondblclick(IHTMLEventObj evtObj);
        [DispId(-602)] void onkeydown(IHTMLEventObj evtObj);
        [DispId(-604)] void onkeyup(IHTMLEventObj evtObj);
        [DispId(-603)] bool onkeypress(IHTMLEventObj evtObj);
        [DispId(-605)] void onmousedown(IHTMLEventObj evtObj);
        [DispId(-606)] void onmousemove(IHTMLEventObj evtObj);
        [DispId(-607)] void onmouseup(IHTMLEventObj evtObj);
        [DispId(-2147418103)] void onmouseout(IHTMLEventObj evtObj);
        [DispId(-2147418104)] void onmouseover(IHTMLEventObj evtObj);
        [DispId(-609)] void onreadystatechange(IHTMLEventObj evtObj);
        [DispId(-2147418108)] bool onbeforeupdate(IHTMLEventObj evtObj);
        [DispId(-2147418107)] void onafterupdate(IHTMLEventObj evtObj);
        [DispId(-2147418106)] bool onrowexit(IHTMLEventObj evtObj);
        [DispId(-2147418105)] void onrowenter(IHTMLEventObj evtObj);
        [DispId(-2147418101)] bool ondragstart(IHTMLEventObj evtObj);
        [DispId(-2147418100)] bool onselectstart(IHTMLEventObj evtObj);
        [DispId(-2147418099)] bool onerrorupdate(IHTMLEventObj evtObj);
        [DispId(1023)] bool oncontextmenu(IHTMLEventObj evtObj);
        [DispId(1026)] bool onstop(IHTMLEventObj evtObj);
        [DispId(1030)] void onrowsdelete(IHTMLEventObj evtObj);
        [DispId(1031)] void onrowsinserted(IHTMLEventObj evtObj);
        [DispId(1032)] void oncellchange(IHTMLEventObj evtObj);
        [DispId(1021)] void onpropertychange(IHTMLEventObj evtObj);
        [DispId(-2147418098)] void ondatasetchanged(IHTMLEventObj evtObj);
        [DispId(-2147418097)] void ondataavailable(IHTMLEventObj evtObj);
        [DispId(-2147418096)] void ondatasetcomplete(IHTMLEventObj evtObj);
        [DispId(1027)] void onbeforeeditfocus(IHTMLEventObj evtObj);
        [DispId(1037)] void onselectionchange(IHTMLEventObj evtObj);
        [DispId(1036)] bool oncontrolselect(IHTMLEventObj evtObj);
        [DispId(1033)] bool onmousewheel(IHTMLEventObj evtObj);
        [DispId(1048)] void onfocusin(IHTMLEventObj evtObj);
        [DispId(1049)] void onfocusout(IHTMLEventObj evtObj);
        [DispId(1044)] void onactivate(IHTMLEventObj evtObj);
        [DispId(1045)] void ondeactivate(IHTMLEventObj evtObj);
        [DispId(1047)] bool onbeforeactivate(IHTMLEventObj evtObj);
        [DispId(1034)] bool onbeforedeactivate(IHTMLEventObj evtObj);
    }
}
