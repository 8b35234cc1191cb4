using System;
using System.Collections.Generic;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// Loads each native library once from its file (NativeLibraryPath) and keeps the context until
    /// it is removed or disposed; a function is found by the name of its delegate type.
    /// </summary>
    [ExportEx(typeof(INativeLibraryLoader))]
    public class NativeLibraryLoader : INativeLibraryLoader
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NativeLibraryLoader>();
        private readonly IKernelApiWrapper _kernelApi;
        private readonly IMarshalWrapper _marshal;
        private readonly Dictionary<NativeLibrary, INativeLibraryContext> _contexts = new Dictionary<NativeLibrary, INativeLibraryContext>();

        public NativeLibraryLoader(IKernelApiWrapper kernelApi, IMarshalWrapper marshal)
        {
            _kernelApi = kernelApi;
            _marshal = marshal;
        }

        /// <summary>
        /// Null when the library cannot be loaded.
        /// </summary>
        public INativeLibraryContext GetContext(NativeLibrary library)
        {
            lock (_contexts)
            {
                if (_contexts.TryGetValue(library, out var context))
                {
                    return context;
                }

                var path = NativeLibraryPath.GetFor(library);
                var handle = _kernelApi.LoadLibrary(path);
                if (handle == IntPtr.Zero)
                {
                    _logger.Error("Failed to load native library {Path}, error {Error}", path, _marshal.GetLastWin32Error());
                    return null;
                }

                context = new NativeLibraryContext(this, library, handle);
                _contexts[library] = context;
                return context;
            }
        }

        public void RemoveContext(NativeLibrary library)
        {
            lock (_contexts)
            {
                _contexts.Remove(library);
            }
        }

        public T GetDelegate<T>(NativeLibrary library) where T : Delegate
        {
            return GetContext(library)?.GetDelegate<T>();
        }

        private sealed class NativeLibraryContext : INativeLibraryContext
        {
            private readonly NativeLibraryLoader _loader;
            private readonly NativeLibrary _library;
            private IntPtr _handle;

            public NativeLibraryContext(NativeLibraryLoader loader, NativeLibrary library, IntPtr handle)
            {
                _loader = loader;
                _library = library;
                _handle = handle;
            }

            /// <summary>
            /// Null when the library has no function of the delegate's name.
            /// </summary>
            public T GetDelegate<T>() where T : Delegate
            {
                var address = _loader._kernelApi.GetProcAddress(_handle, typeof(T).Name);
                return address == IntPtr.Zero ? null : _loader._marshal.GetDelegateForFunctionPointer<T>(address);
            }

            /// <summary>
            /// Frees the library; the next GetContext loads it again.
            /// </summary>
            public void Dispose()
            {
                _loader.RemoveContext(_library);
                if (_handle != IntPtr.Zero)
                {
                    _loader._kernelApi.FreeLibrary(_handle);
                    _handle = IntPtr.Zero;
                }
            }
        }
    }
}
