/*
 * Declares managed views of Windows Update Agent COM interfaces: a single update with its title
 * and licence state, driver updates that add a hardware ID, search results that expose their
 * update collection, and installation results. ComImport and Guid let the runtime cast native COM
 * objects to these interfaces. TypeIdentifier makes each interface equivalent to the type
 * library's own definition across assemblies.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace WUApiLib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("6A92B07A-D821-4682-B423-5C805022CC4D")]
    [DefaultMember("Title")]
    public interface IUpdate
    {
        /// <summary>
        /// Dispatch ID 0 marks Title as the COM default member, which is why DefaultMember names
        /// it; the native BSTR comes back as a managed string.
        /// </summary>
        [DispId(0)]
        string Title
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(0x60020009)]
        bool EulaAccepted
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020009)]
            get;
        }
        [DispId(0x60020010)]
        bool IsDownloaded
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020010)]
            get;
        }
        /// <summary>
        /// Takes no arguments and returns nothing; the interop layer raises a failing HRESULT from
        /// the native call as a COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020027)]
        void AcceptEula();
    }
    /// <summary>
    /// Repeats Title and DriverHardwareID with the same dispatch IDs as IWindowsDriverUpdate, so
    /// calls made through this type reach the same native members.
    /// </summary>
    [ComImport]
    [Guid("615C4269-7A48-43BD-96B7-BF6CA27D6C3E")]
    [TypeIdentifier]
    [DefaultMember("Title")]
    public interface IWindowsDriverUpdate2 : IWindowsDriverUpdate
    {
        [DispId(0)]
        string Title
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(0x60030002)]
        string DriverHardwareID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60030002)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
    [ComImport]
    [TypeIdentifier]
    [Guid("B383CD1A-5CE9-4504-9F63-764B1236F191")]
    [DefaultMember("Title")]
    public interface IWindowsDriverUpdate : IUpdate
    {
        [DispId(0)]
        string Title
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(0x60030002)]
        string DriverHardwareID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60030002)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
    [ComImport]
    [TypeIdentifier]
    [Guid("D40CFF62-E08C-4498-941A-01E25F0FD33C")]
    public interface ISearchResult
    {
        /// <summary>
        /// Marshalled as an interface pointer, so callers receive a COM object wrapper rather than
        /// a managed list.
        /// </summary>
        [DispId(0x60020003)]
        UpdateCollection Updates
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020003)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    [ComImport]
    [TypeIdentifier]
    [Guid("D940F0F8-3CBB-4FD0-993F-471E7F2328AD")]
    public interface IUpdateInstallationResult
    {
        /// <summary>
        /// Raw HRESULT of the operation; by HRESULT convention, zero means success and negative
        /// values mean failure.
        /// </summary>
        [DispId(0x60020001)]
        int HResult
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020001)]
            get;
        }
        /// <summary>
        /// Read as OperationResultCode; for example, a native value of 2 maps to orcSucceeded and 4
        /// maps to orcFailed.
        /// </summary>
        [DispId(0x60020003)]
        OperationResultCode ResultCode
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020003)]
            get;
        }
    }
}
