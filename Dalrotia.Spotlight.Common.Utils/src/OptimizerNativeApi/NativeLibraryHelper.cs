/*
 * Loads a native library from an application's install directory through kernel32 after checking
 * its file signature, and hands out delegates for its exported functions. Load and Unload keep a
 * reference count, so the library stays loaded until every Load is matched by an Unload. Load,
 * Unload and GetDelegate share the handle and the count under one lock. The library path is
 * resolved from the application id on first need and then cached. Transient reuse gives each
 * resolved instance its own handle and count.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    [ExportEx(typeof(INativeLibraryHelper))]
    [TransientReuse]
    public class NativeLibraryHelper : INativeLibraryHelper
    {
        private static readonly Serilog.ILogger Logger = LoggerFactory.GetLogger(typeof(NativeLibraryHelper), Component.Default);
        private readonly IFileSignatureVerification _verifier;
        private readonly IRegistry _registry;
        /// <summary>
        /// Guards _dllHandle and _loadCount so that concurrent Load, Unload and GetDelegate calls
        /// always see a consistent pair.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Zero means not loaded. A successful LoadLibrary sets it, and Unload clears it only when
        /// the count drops to zero.
        /// </summary>
        private IntPtr _dllHandle = IntPtr.Zero;
        /// <summary>
        /// Stays empty until FileName resolves a path; an empty result is recomputed on the next
        /// call.
        /// </summary>
        private string _libraryFileName = string.Empty;
        private int _applicationId;
        /// <summary>
        /// Counts Load calls not yet matched by Unload, including calls made while the library was
        /// already loaded.
        /// </summary>
        private int _loadCount;

        public NativeLibraryHelper(IFileSignatureVerification verifier, IRegistry registry)
        {
            _verifier = verifier;
            _registry = registry;
        }

        /// <summary>
        /// Load the native library
        /// </summary>
        /// <param name="applicationId">Is used to determine path to native dll location if it is not known yet</param>
        /// <returns>True if succeeded, false otherwise</returns>
        public bool Load(int applicationId)
        {
            lock (_lock)
            {
                // Incremented before the early return, so a repeated Load also needs its own
                // Unload.
                _loadCount++;
                if (_dllHandle != IntPtr.Zero)
                {
                    Logger.Verbose("Library is already loaded for {ApplicationId}", _applicationId);
                    return true;
                }

                // Recorded before FileName runs because path resolution reads it; once a path is
                // cached, later ids no longer change it.
                _applicationId = applicationId;
                if (!_verifier.IsDalrotiaSigned(FileName()))
                {
                    // A rejected signature undoes this call's increment, so no Unload is expected
                    // for it.
                    _loadCount--;
                    Logger.Error("Invalid file signature: {FileName} ({ApplicationId})", FileName(), applicationId);
                    return false;
                }

                // LoadLibrary returns zero on failure, so success is reported by comparing the
                // handle with zero.
                _dllHandle = LoadLibrary(FileName());
                Logger.Verbose("Library for application {ApplicationId} loaded: {DllHandle}", applicationId, _dllHandle.ToString());
                return _dllHandle != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Unload the native library
        /// </summary>
        /// <returns>True if succeeded, false otherwise</returns>
        /// <remarks>One has to call <see cref="Load(int)"/> every time Unload() is called</remarks>
        public bool Unload()
        {
            lock (_lock)
            {
                _loadCount--;
                // A count above zero means other Load callers still need the library, so it stays
                // loaded and success is reported. Example: after Load, Load, Unload the count is 1
                // and the method returns here.
                if (_loadCount > 0)
                {
                    Logger.Verbose("Library is still in use ({ApplicationId})", _applicationId);
                    return true;
                }

                if (_dllHandle == IntPtr.Zero)
                {
                    Logger.Warning("Cannot unload library because it is not loaded");
                    return false;
                }

                FreeLibrary(_dllHandle);
                _dllHandle = IntPtr.Zero;
                Logger.Verbose("Library for application {ApplicationId} unloaded", _applicationId);
                return true;
            }
        }

        /// <summary>
        /// Creates and returns a delegate from a function in an unmanaged DLL
        /// </summary>
        /// <typeparam name="T">Type exported from an unmanaged DLL</typeparam>
        /// <returns>Created and returned delegate</returns>
        public T GetDelegate<T>()
        {
            // The export is looked up by the delegate type's simple name, so T must be a
            // non-generic delegate type named exactly like the native function.
            var functionName = typeof(T).Name;
            lock (_lock)
            {
                if (_dllHandle == IntPtr.Zero)
                {
                    Logger.Warning("Library is not loaded");
                    // For a delegate type default(T) is null, so callers must check the result
                    // before invoking it.
                    return default(T);
                }

                // Find method address
                var functionAddress = GetProcAddress(_dllHandle, functionName);
                if (functionAddress == IntPtr.Zero)
                {
                    Logger.Warning("Method {MethodName} not found", functionName);
                    return default(T);
                }

                // Create method delegate
                return Marshal.GetDelegateForFunctionPointer<T>(functionAddress);
            }
        }

        public string FileName()
        {
            if (string.IsNullOrEmpty(_libraryFileName))
            {
                _libraryFileName = GetNativeLibraryFileName();
            }

            return _libraryFileName;
        }

        /// <summary>
        /// Get the application path
        /// </summary>
        /// <param name="applicationId">Application Id</param>
        /// <returns>The application path</returns>
        private string GetAppPath(int applicationId)
        {
            string path;
            // The two UI apps read their install path from the registry and fall back to the given
            // default directory. The partner SDK uses the directory of the assembly running this
            // code. Any other id throws NotSupportedException, which propagates out of FileName
            // and Load.
            switch (applicationId)
            {
                case (int)OptimizerAppType.SpeedupUi:
                    path = _registry.GetStringValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Dalrotia\\Speedup\\General", "Path", "C:\\Program Files\\Dalrotia\\System Speedup", false);
                    break;

                case (int)OptimizerAppType.PrivacyUi:
                    path = _registry.GetStringValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Dalrotia\\PrivacyPal", "InstallLocation", "C:\\Program Files\\Dalrotia\\Privacy Pal", false);
                    break;

                case (int)OptimizerAppType.PartnerSdk:
                    path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    break;

                default:
                    throw new NotSupportedException($"Native library application id {applicationId} is not supported");
            }

            Logger.Verbose("Application path for {ApplicationId}: {Path}", applicationId, path);
            return path;
        }

        /// <summary>
        /// Get native library path
        /// </summary>
        /// <returns>Path to native library file, empty if path is unknown</returns>
        private string GetNativeLibraryFileName()
        {
            var path = GetAppPath(_applicationId);
            // Path.GetDirectoryName can return null; in that case an empty string comes back and
            // FileName tries again next time.
            return path != null ? Path.Combine(path, "Dalrotia.Optimizer.Common.Native.Library.dll") : string.Empty;
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);
    }
}
