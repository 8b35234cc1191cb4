/*
 * Checks for and opens named system mutexes, handing each opened one back wrapped as IMutex.
 */
using System.Security.AccessControl;
using System.Threading;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Mutexes
{
    [ExportEx(typeof(IMutexHelper))]
    public class MutexHelper : IMutexHelper
    {
        public bool Exists(string name)
        {
            // Synchronize is the smallest right requested, and the opened handle is disposed
            // straight away; using on a null wrapper is allowed when no mutex exists.
            var result = TryOpenExisting(name, MutexRights.Synchronize, out var mutex);
            using (mutex)
            {
                return result;
            }
        }

        public bool TryOpenExisting(string name, MutexRights rights, out IMutex result)
        {
            // A false result leaves result null, so callers must check the return value before
            // using it.
            if (Mutex.TryOpenExisting(name, rights, out var mutex))
            {
                result = new MutexWrapper(mutex);
                return true;
            }
            result = null;
            return false;
        }
    }
}
