/*
 * Hands out single-instance guards, either a session-scoped SingleInstance or a
 * GlobalSingleInstance. The global guard's mutex name carries the Global prefix and an access rule
 * for the Everyone group, so processes in other sessions and under other accounts can open it.
 * Ownership is tried without waiting, and only by the process that created the mutex.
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

    internal sealed class GlobalSingleInstance : ISingleInstance
    {
        private readonly Mutex _mutex;

        private readonly bool _isFirst;
        private readonly bool _hasOwnership;

        public GlobalSingleInstance(string name)
        {
            // WorldSid is the Everyone group, so FullControl lets any account open and wait on
            // this mutex.
            var rule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow
            );

            var sec = new MutexSecurity();
            sec.AddAccessRule(rule);
            _mutex = new Mutex(false, GetUniformName(name), out _isFirst, sec);
            if (_isFirst)
            {
                // A zero timeout tries once and returns at once; a process that only opened an
                // existing mutex never tries, so its IsFirst stays false.
                _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
            }
        }

        public bool IsFirst => _isFirst && _hasOwnership;

        public static string GetUniformName(string name)
        {
            // For example, name "Agent" becomes "Global\Agent@" followed by VendorGuid.
            return $"Global\\{name}@{SingleInstance.VendorGuid}";
        }

        public void Dispose()
        {
            // ReleaseMutex throws unless the calling thread owns the mutex, so it is only called
            // when WaitOne succeeded.
            if (_hasOwnership)
            {
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
    }
}
