using System;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// A wrapper interface for marshal class
    /// </summary>
    public interface IMarshalWrapper
    {
        /// <summary>
        /// wrapper to Marshal.GetDelegateForFunctionPointer
        /// </summary>
        /// <param name="methodPtr">Ptr to the native method.</param>
        /// <typeparam name="T">Delegate type like (GBGetFrameEventData or GBReportError)</typeparam>
        T GetDelegateForFunctionPointer<T>(IntPtr methodPtr) where T : Delegate;

        /// <summary>
        /// wrapper to Marshal.GetLastWin32Error
        /// </summary>
        int GetLastWin32Error();

        /// <summary>
        /// wrapper to Marshal.SizeOf
        /// </summary>
        int SizeOf(Type type);
    }
}
