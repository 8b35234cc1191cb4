/*
 * Uses named mutexes to tell whether the caller is the first holder of a name. The global variant
 * puts the name in the machine-wide Global namespace and grants Everyone full control. Processes
 * in other sessions or accounts can then open the same mutex. The plain variant uses an unprefixed
 * name, which Windows scopes to the current session. In both, IsFirst is true only when this
 * object created the mutex and also took ownership without waiting, and Dispose releases the mutex
 * only if that ownership was taken.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal class SingleInstanceFactory : ISingleInstanceFactory
    {
        public ISingleInstance Create(string name) => new SingleInstance(name);
        public ISingleInstance CreateGlobal(string name) => new GlobalSingleInstance(name);
    }

    internal sealed class GlobalSingleInstance : ISingleInstance, IDisposable
    {
        private readonly Mutex _mutex;
        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public GlobalSingleInstance(string name)
        {
            var everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, domainSid: null);
            var everyonefullcontrolMutexRule = new MutexAccessRule(everyoneSid, MutexRights.FullControl, AccessControlType.Allow);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(everyonefullcontrolMutexRule);

            // Created unowned, and creatorship is reported through _isFirst; ownership is then
            // taken separately below only by the creator.
            _mutex = new Mutex(false, GetUniformName(name), out _isFirst, mutexSecurity);
            if (_isFirst)
            {
                // A zero timeout makes the ownership attempt non-blocking, so a lost race leaves
                // _hasOwnership false instead of stalling startup.
                _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
            }
        }

        public bool IsFirst => _isFirst && _hasOwnership;

        /// <summary>
        /// For example, the name "Worker" becomes "Global\Worker@" followed by VendorGuid, so every
        /// caller using the same name meets on one mutex.
        /// </summary>
        public static string GetUniformName(string name) => $@"Global\{name}@{SingleInstance.VendorGuid}";

        public void Dispose()
        {
            if (_hasOwnership)
            {
                // ReleaseMutex throws if the calling thread does not own the mutex, so Dispose
                // must run on the thread that constructed this object.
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
            // With no Global prefix the mutex is per session, so instances in different sessions
            // each see themselves as first.
            _mutex = new Mutex(false, $@"{name}@{VendorGuid}", out _isFirst);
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
