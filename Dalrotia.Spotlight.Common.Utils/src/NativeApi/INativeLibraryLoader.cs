using System;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// Offers possibility to load and discard a native library.
    /// This also provides methods for querying the functions inside a library and the error code of the latest call.
    /// </summary>
    public interface INativeLibraryLoader
    {
        /// <summary>
        /// Loads the native library and provides a context from which the library functions and error codes can be retrieved.
        /// The native library should be available in the plugin load path.
        /// For x64: %plugin_load_path%\native\x64\
        /// For x86: %plugin_load_path%\native\x86\
        /// </summary>
        /// <param name="library">The native library.</param>
        /// <returns></returns>
        INativeLibraryContext GetContext(NativeLibrary library);

        /// <summary>
        /// Removes the native library from the cache associated with this loader.
        /// </summary>
        /// <param name="library">The native library.</param>
        void RemoveContext(NativeLibrary library);

        /// <summary>
        /// Gets the delegate for a native library function.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="library">The native library.</param>
        /// <returns></returns>
        T GetDelegate<T>(NativeLibrary library) where T : Delegate;
    }
}
