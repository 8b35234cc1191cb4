using System;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// Wrapper interface for Kernel32.dll
    /// </summary>
    public interface IKernelApiWrapper
    {
        /// <summary>
        /// wrapper to Kernel32.LoadLibrary
        /// </summary>
        IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// wrapper GetProcAddress
        /// </summary>
        /// <param name="hModule">The h module.</param>
        /// <param name="procedureName">Name of the procedure.</param>
        /// <returns></returns>
        IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// Adds the DLL directory.
        /// </summary>
        IntPtr AddDllDirectory(string pathtoDirectory);

        /// <summary>
        /// Sets the default DLL directories.
        /// </summary>
        bool SetDefaultDllDirectories(LoadLibraryFlags flags);

        /// <summary>
        /// wrapper for the native FreeLibrary method. 
        /// </summary>
        /// <param name="hModule">An instance of the module.</param>
        /// <returns></returns>
        bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Gets the named pipe client process id.
        /// </summary>
        bool GetNamedPipeClientProcessId(IntPtr pipe, out uint clientProcessId);

        /// <summary>
        /// Gets the named pipe client session id.
        /// </summary>
        bool GetNamedPipeClientSessionId(IntPtr pipe, out uint clientSessionId);

        /// <summary>
        /// Wait until a named pipe exists & is available.
        /// </summary>
        bool WaitNamedPipe(string lpNamedPipeName, uint nTimeOut);
    }
}
