using System;

namespace Dalrotia.Spotlight.Common.Utils.Mutexes
{
    /// <summary>
    ///  Encapsulates a Mutex
    ///  For more MSDN informations see <see cref="System.Threading.Mutex"/>.
    /// </summary>
    public interface IMutex : IDisposable
    {
        /// <summary>
        /// Waits the one.
        /// </summary>
        /// <returns>
        /// <c>true</c> when the mutex has been acquired
        /// </returns>
        bool WaitOne();

        /// <summary>
        /// Releases the mutex.
        /// </summary>
        void ReleaseMutex();
    }
}
