/*
 * Detects a single running instance through named mutexes. The factory creates either a
 * session-local or a global variant. Each constructor creates a mutex whose name ends with "@" and
 * VendorGuid. When that call newly creates the mutex, the constructor tries to take ownership
 * without waiting, and IsFirst is true only when the mutex was both created and acquired. The
 * global variant prefixes the name with "Global\" and grants full control to the World SID, so
 * processes under other accounts can open the same mutex.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    class SingleInstanceFactory : ISingleInstanceFactory
    {
        public ISingleInstance Create(string name) => new SingleInstance(name);

        public ISingleInstance CreateGlobal(string name) => new GlobalSingleInstance(name);
    }

    sealed class GlobalSingleInstance : ISingleInstance, IDisposable
    {
        private readonly System.Threading.Mutex _mutex;
        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public GlobalSingleInstance(string name)
        {
            var sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
            var rule = new System.Security.AccessControl.MutexAccessRule(sid, System.Security.AccessControl.MutexRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);

            var sec = new System.Security.AccessControl.MutexSecurity();
            sec.AddAccessRule(rule);

            // Created with initiallyOwned false, so out _isFirst reports only whether the mutex
            // was newly created; ownership is then taken separately by WaitOne.
            _mutex = new System.Threading.Mutex(false, GetUniformName(name), out _isFirst, sec);

            if (_isFirst)
            {
                _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// A second instance opens the existing mutex, so _isFirst is false, IsFirst is false, and
        /// Dispose does not try to release it.
        /// </summary>
        public bool IsFirst => _isFirst && _hasOwnership;

        /// <summary>
        /// Example: "Updater" becomes "Global\Updater@" followed by VendorGuid.
        /// </summary>
        public static string GetUniformName(string name) => $"Global\\{name}@{SingleInstance.VendorGuid}";

        #region Disposable

        public void Dispose()
        {
            // ReleaseMutex is called only when ownership was taken, and it must run on the thread
            // that acquired the mutex.
            if (_hasOwnership)
                _mutex.ReleaseMutex();

            _mutex.Dispose();
        }

        #endregion
    }

    sealed class SingleInstance : ISingleInstance, IDisposable
    {
        public const string VendorGuid = "abff403a-9b56-48e6-8753-10fb19692501";

        private readonly System.Threading.Mutex _mutex;
        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public SingleInstance(string name)
        {
            // The name has no prefix, so it lives in the default namespace, which is per session.
            _mutex = new System.Threading.Mutex(false, name + "@" + VendorGuid, out _isFirst);

            if (_isFirst)
            {
                _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
            }
        }

        public bool IsFirst => _isFirst && _hasOwnership;

        #region Disposable

        public void Dispose()
        {
            if (_hasOwnership)
                _mutex.ReleaseMutex();

            _mutex.Dispose();
        }

        #endregion
    }
}
