using System;
using System.Runtime.InteropServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// The Marshal calls, one to one.
    /// </summary>
    [ExportEx(typeof(IMarshalWrapper))]
    public class MarshalWrapper : IMarshalWrapper
    {
        public T GetDelegateForFunctionPointer<T>(IntPtr methodPtr) where T : Delegate => Marshal.GetDelegateForFunctionPointer<T>(methodPtr);

        public int GetLastWin32Error() => Marshal.GetLastWin32Error();

        public int SizeOf(Type type) => Marshal.SizeOf(type);
    }
}
