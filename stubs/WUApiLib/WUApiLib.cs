// Replaces the Windows Update Agent type library interop (WUApiLib, from wuapi.dll): the interfaces, enums and coclasses that 034's driver manager uses, with the members it calls; every call goes to the agent's COM objects through IDispatch, by the DispId of the type library.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: Guid("B596CC9F-56E5-419E-A622-E01BB457431E")]
[assembly: ImportedFromTypeLib("WUApiLib")]

namespace WUApiLib
{
    public enum OperationResultCode
    {
        orcNotStarted,
        orcInProgress,
        orcSucceeded,
        orcSucceededWithErrors,
        orcFailed,
        orcAborted
    }

    public enum SearchScope
    {
        searchScopeDefault,
        searchScopeMachineOnly,
        searchScopeCurrentUserOnly,
        searchScopeMachineAndCurrentUser,
        searchScopeMachineAndAllUsers,
        searchScopeAllUsers
    }

    public enum ServerSelection
    {
        ssDefault = 0,
        ssManagedServer = 1,
        ssWindowsUpdate = 2,
        ssOthers = 3
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("6A92B07A-D821-4682-B423-5C805022CC4D")]
    public interface IUpdate
    {
        [DispId(0)]
        string Title { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x60020009)]
        bool EulaAccepted { get; }

        [DispId(0x60020010)]
        bool IsDownloaded { get; }

        [DispId(0x60020027)]
        void AcceptEula();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("B383CD1A-5CE9-4504-9F63-764B1236F191")]
    public interface IWindowsDriverUpdate : IUpdate
    {
        [DispId(0x60030002)]
        string DriverHardwareID { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("615C4269-7A48-43BD-96B7-BF6CA27D6C3E")]
    public interface IWindowsDriverUpdate2 : IWindowsDriverUpdate
    {
        [DispId(0x60030002)]
        new string DriverHardwareID { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("07F7438C-7709-4CA5-B518-91279288134E")]
    public interface IUpdateCollection : IEnumerable
    {
        [DispId(0)]
        IUpdate this[int index] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0x60020001)]
        int Count { get; }

        [DispId(0x60020003)]
        int Add([In, MarshalAs(UnmanagedType.Interface)] IUpdate value);

        [DispId(0x60020004)]
        void Clear();
    }

    /// <summary>The collection the agent hands back and takes; "new UpdateCollection()" creates the agent's object.</summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("07F7438C-7709-4CA5-B518-91279288134E"), CoClass(typeof(UpdateCollectionClass))]
    public interface UpdateCollection : IUpdateCollection
    {
    }

    [ComImport, Guid("13639463-00DB-4646-803D-528026140D88"), ClassInterface(ClassInterfaceType.None)]
    public class UpdateCollectionClass
    {
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("D40CFF62-E08C-4498-941A-01E25F0FD33C")]
    public interface ISearchResult
    {
        [DispId(0x60020003)]
        UpdateCollection Updates { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("7366EA16-7A1A-4EA2-B042-973D3E9CD99B")]
    public interface ISearchJob
    {
        [DispId(0x60020002)]
        bool IsCompleted { get; }

        [DispId(0x60020004)]
        void RequestAbort();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("A700A634-2850-4C47-938A-9E4B6E5AF9A6")]
    public interface ISearchCompletedCallbackArgs
    {
    }

    /// <summary>Implemented by the caller; the agent calls it when an asynchronous search completes.</summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("88AEE058-D4B0-4725-A2F1-814A67AE964C")]
    public interface ISearchCompletedCallback
    {
        void Invoke([In, MarshalAs(UnmanagedType.Interface)] ISearchJob searchJob, [In, MarshalAs(UnmanagedType.Interface)] ISearchCompletedCallbackArgs callbackArgs);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("04C6895D-EAF2-4034-97F3-311DE9BE413A")]
    public interface IUpdateSearcher3
    {
        [DispId(0x60020004)]
        ServerSelection ServerSelection { get; set; }

        [DispId(0x60020005)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISearchJob BeginSearch([In, MarshalAs(UnmanagedType.BStr)] string criteria, [In, MarshalAs(UnmanagedType.IUnknown)] object onCompleted, [In, MarshalAs(UnmanagedType.Struct)] object state);

        [DispId(0x60020006)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISearchResult EndSearch([In, MarshalAs(UnmanagedType.Interface)] ISearchJob searchJob);

        [DispId(0x6002000A)]
        bool Online { get; set; }

        [DispId(0x6002000C)]
        string ServiceID { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(0x60040001)]
        SearchScope SearchScope { get; set; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("04C6895D-EAF2-4034-97F3-311DE9BE413A")]
    public interface UpdateSearcher : IUpdateSearcher3
    {
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("68F1C6F9-7ECC-4666-A464-247FE12496C3")]
    public interface IUpdateDownloader
    {
        [DispId(0x60020004)]
        UpdateCollection Updates { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(0x60020006)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDownloadResult Download();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("DAA4FDD0-4727-4DBE-A1E7-745DCA317144")]
    public interface IDownloadResult
    {
        [DispId(0x60020002)]
        OperationResultCode ResultCode { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("7B929C68-CCDC-4226-96B1-8724600B54C2")]
    public interface IUpdateInstaller
    {
        [DispId(0x60020005)]
        UpdateCollection Updates { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(0x6002000A)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IInstallationResult Install();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("A43C56D6-7451-48D4-AF96-B6CD2D0D9B7A")]
    public interface IInstallationResult
    {
        [DispId(0x60020002)]
        bool RebootRequired { get; }

        [DispId(0x60020004)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUpdateInstallationResult GetUpdateResult([In] int updateIndex);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("D940F0F8-3CBB-4FD0-993F-471E7F2328AD")]
    public interface IUpdateInstallationResult
    {
        [DispId(0x60020001)]
        int HResult { get; }

        [DispId(0x60020003)]
        OperationResultCode ResultCode { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0BB8531D-7E8D-424F-986C-A0B8F60A3E7B")]
    public interface IUpdateServiceManager2
    {
        /// <summary>Hands back the agent's service registration.</summary>
        [DispId(0x60030003)]
        [return: MarshalAs(UnmanagedType.Interface)]
        object AddService2([In, MarshalAs(UnmanagedType.BStr)] string serviceID, [In] int flags, [In, MarshalAs(UnmanagedType.BStr)] string authorizationCabPath);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("918EFD1E-B5D8-4C90-8540-AEB9BDC56F9D")]
    public interface IUpdateSession3
    {
        [DispId(0x60020004)]
        [return: MarshalAs(UnmanagedType.Interface)]
        UpdateSearcher CreateUpdateSearcher();

        [DispId(0x60020005)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUpdateDownloader CreateUpdateDownloader();

        [DispId(0x60020006)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUpdateInstaller CreateUpdateInstaller();

        [DispId(0x60040001)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUpdateServiceManager2 CreateUpdateServiceManager();
    }

    /// <summary>"new UpdateSession()" creates the agent's session object.</summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("918EFD1E-B5D8-4C90-8540-AEB9BDC56F9D"), CoClass(typeof(UpdateSessionClass))]
    public interface UpdateSession : IUpdateSession3
    {
    }

    [ComImport, Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE"), ClassInterface(ClassInterfaceType.None)]
    public class UpdateSessionClass
    {
    }
}
