/*
 * Uses named mutexes to tell whether this is the first running instance for a given name. Each
 * instance creates a mutex with no initial owner. Only when its own call created the mutex does it
 * try, without waiting, to take ownership, and IsFirst is true only when both steps succeed.
 * Dispose releases the mutex only if it was owned, then closes the handle. ReleaseMutex throws
 * when called from a thread that does not own the mutex, so Dispose should run on the thread that
 * constructed the instance.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal class SingleInstanceFactory : ISingleInstanceFactory
    {
        public ISingleInstance Create(string name)
        {
            return new SingleInstance(name);
        }

        public ISingleInstance CreateGlobal(string name)
        {
            return new GlobalSingleInstance(name);
        }
    }

    internal sealed class GlobalSingleInstance : ISingleInstance, IDisposable
    {
        private readonly Mutex _mutex;
        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public GlobalSingleInstance(string name)
        {
            // Granting full control to the World SID lets processes under other accounts open the
            // same global mutex.
            MutexAccessRule rule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl, AccessControlType.Allow);

            MutexSecurity mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(rule);
            _mutex = new Mutex(false, GetUniformName(name), out _isFirst, mutexSecurity);

            if (_isFirst)
            {
                // A zero timeout makes this a non-blocking try, so the constructor never waits on
                // another holder.
                _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
            }
        }

        public bool IsFirst => _isFirst && _hasOwnership;

        public static string GetUniformName(string name)
        {
            // For name "X" this gives "Global\X@abff403a-9b56-48e6-8753-10fb19692501", a name in
            // the machine-wide namespace.
            return "Global\\" + name + "@" + SingleInstance.VendorGuid;
        }

        public void Dispose()
        {
            if (_hasOwnership)
            {
                _mutex.ReleaseMutex();
            }

            _mutex.Dispose();
        }
    }

    internal sealed class SingleInstance : ISingleInstance, IDisposable
    {
        public const string VendorGuid = "abff403a-9b56-48e6-8753-10fb19692501";
        private readonly Mutex _mutex;
        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public SingleInstance(string name)
        {
            // With no "Global\" prefix the name lives in the session-local namespace, so instances
            // in other sessions do not see it.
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
