using System;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// Offers access to different functions inside a native library.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public interface INativeLibraryContext : IDisposable
    {
        /// <summary>
        /// Gets the method delegate from a native library.
        /// </summary>
        /// <typeparam name="T">The delegate type.</typeparam>
        /// <returns></returns>
        T GetDelegate<T>() where T : Delegate;
    }
}
