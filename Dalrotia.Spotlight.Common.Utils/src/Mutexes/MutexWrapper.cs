/*
 * Forwards IMutex calls to a Mutex it takes ownership of, and rejects a null mutex at
 * construction.
 */
using System.Threading;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Utils.Mutexes
{
    internal sealed class MutexWrapper : IMutex
    {
        private readonly Mutex _mutex;

        public MutexWrapper(Mutex mutex)
        {
            _mutex = Guard.NotNull(mutex, nameof(mutex));
        }

        public bool WaitOne()
        {
            return _mutex.WaitOne();
        }

        public void ReleaseMutex()
        {
            // The thread that calls this must be the one that acquired the mutex through WaitOne;
            // otherwise Mutex throws.
            _mutex.ReleaseMutex();
        }

        public void Dispose()
        {
            _mutex.Dispose();
        }
    }
}
