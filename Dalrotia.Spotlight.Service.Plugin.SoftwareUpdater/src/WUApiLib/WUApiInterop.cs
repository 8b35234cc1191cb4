/*
 * Declares local COM interop definitions for Windows Update Agent interfaces: download and
 * installation results, the search-completed callback and the search job. ComImport with
 * TypeIdentifier marks them as embedded types matched by GUID to the same interfaces in the type
 * library, so objects from the agent cast to them. A search job invokes the callback when it
 * finishes, and the installation result hands out per-update results by index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace WUApiLib
{
	// Windows Update Agent type library

	[ComImport, TypeIdentifier]
	[Guid("DAA4FDD0-4727-4DBE-A1E7-745DCA317144")]
	public interface IDownloadResult
	{
		[DispId(1610743810)]
		OperationResultCode ResultCode
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743810)]
			get;
		}

	}

	[ComImport, TypeIdentifier]
	[Guid("A43C56D6-7451-48D4-AF96-B6CD2D0D9B7A")]
	public interface IInstallationResult
	{
		[DispId(1610743810)]
		bool RebootRequired
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743810)]
			get;
		}
		/// <summary>
		/// updateIndex selects one update within the collection that was installed.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(1610743812)]
		IUpdateInstallationResult GetUpdateResult([In] int updateIndex);
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[Guid("88AEE058-D4B0-4725-A2F1-814A67AE964C")]
	public interface ISearchCompletedCallback
	{
		/// <summary>
		/// Called by the agent when an asynchronous search finishes, with the job and its
		/// completion arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Invoke([In, MarshalAs(UnmanagedType.Interface)] ISearchJob searchJob, [In, MarshalAs(UnmanagedType.Interface)] ISearchCompletedCallbackArgs callbackArgs);
	}

	[ComImport, TypeIdentifier]
	[Guid("7366EA16-7A1A-4EA2-B042-973D3E9CD99B")]
	public interface ISearchJob
	{
		[DispId(1610743810)]
		bool IsCompleted
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1610743810)]
			get;
		}
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743812)]
		void RequestAbort();
	}
}
