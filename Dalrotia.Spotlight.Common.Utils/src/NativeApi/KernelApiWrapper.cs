using System;
using System.Runtime.InteropServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// The Kernel32.dll calls, one to one.
    /// </summary>
    [ExportEx(typeof(IKernelApiWrapper))]
    public class KernelApiWrapper : IKernelApiWrapper
    {
        public IntPtr LoadLibrary(string dllToLoad) => NativeMethods.LoadLibraryW(dllToLoad);

        public IntPtr GetProcAddress(IntPtr hModule, string procedureName) => NativeMethods.GetProcAddress(hModule, procedureName);

        public IntPtr AddDllDirectory(string pathtoDirectory) => NativeMethods.AddDllDirectory(pathtoDirectory);

        public bool SetDefaultDllDirectories(LoadLibraryFlags flags) => NativeMethods.SetDefaultDllDirectories((uint)flags);

        public bool FreeLibrary(IntPtr hModule) => NativeMethods.FreeLibrary(hModule);

        public bool GetNamedPipeClientProcessId(IntPtr pipe, out uint clientProcessId) => NativeMethods.GetNamedPipeClientProcessId(pipe, out clientProcessId);

        public bool GetNamedPipeClientSessionId(IntPtr pipe, out uint clientSessionId) => NativeMethods.GetNamedPipeClientSessionId(pipe, out clientSessionId);

        public bool WaitNamedPipe(string lpNamedPipeName, uint nTimeOut) => NativeMethods.WaitNamedPipeW(lpNamedPipeName, nTimeOut);

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern IntPtr LoadLibraryW(string lpLibFileName);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern IntPtr AddDllDirectory(string newDirectory);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool SetDefaultDllDirectories(uint directoryFlags);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeLibrary(IntPtr hLibModule);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool GetNamedPipeClientProcessId(IntPtr pipe, out uint clientProcessId);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool GetNamedPipeClientSessionId(IntPtr pipe, out uint clientSessionId);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool WaitNamedPipeW(string lpNamedPipeName, uint nTimeOut);
        }
    }
}
