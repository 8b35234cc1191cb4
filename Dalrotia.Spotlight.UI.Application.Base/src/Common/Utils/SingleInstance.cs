/*
 * Tells whether this process is the first holder of a named mutex. The name is the given name, "@"
 * and VendorGuid. It has no Global prefix, so it falls in the default per-session namespace. Only
 * the creator tries to take ownership, and Dispose releases it only if it was taken.
 */
using System;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal sealed class SingleInstance : ISingleInstance
    {
        public const string VendorGuid = "abff403a-9b56-48e6-8753-10fb19692501";

        private readonly Mutex _mutex;

        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public SingleInstance(string name)
        {
            // For example, name "App" gives "App@" followed by VendorGuid; _isFirst is true only
            // when this call created the mutex.
            _mutex = new Mutex(false, name + "@" + VendorGuid, out _isFirst);
            if (_isFirst)
            {
                _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
            }
        }

        public bool IsFirst => _isFirst && _hasOwnership;

        public void Dispose()
        {
            if (_hasOwnership)
            {
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
    }
}
