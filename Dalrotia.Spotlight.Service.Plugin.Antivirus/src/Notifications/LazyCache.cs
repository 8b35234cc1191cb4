/*
 * Holds a value produced by a factory on first use and returns that same value until Refresh runs
 * the factory again.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    internal class LazyCache<T>
    {
        private readonly Func<T> _init;
        /// <summary>
        /// A flag is used instead of a null check, so a null or default result still counts as
        /// cached.
        /// </summary>
        private bool _isInitialized;
        private readonly object _lock = new object();
        private T _value;

        public LazyCache(Func<T> init)
        {
            _init = init;
        }

        public T Get()
        {
            lock (_lock)
            {
                // The factory runs inside the lock, so concurrent first calls run it once. If it
                // throws, the flag stays false and the next Get tries again.
                if (!_isInitialized)
                {
                    _value = _init();
                    _isInitialized = true;
                }

                return _value;
            }
        }

        public T Refresh()
        {
            lock (_lock)
            {
                _value = _init();
                _isInitialized = true;

                return _value;
            }
        }
    }
}
