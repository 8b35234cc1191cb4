/*
 * Makes prefixed ids. Get counts up atomically from 1, so prefix p gives p1, p2 and so on. Hash
 * appends the string's hash code, so different values can end up with the same id.
 */
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public class UniqueIdGenerator
    {
        private readonly string _prefix;
        private long _id;

        public UniqueIdGenerator(string prefix)
        {
            _prefix = prefix;
        }

        public string Get()
        {
            var id = Interlocked.Increment(ref _id);
            return $"{_prefix}{id}";
        }

        public string Hash(string value)
        {
            return _prefix + value.GetHashCode();
        }
    }
}
