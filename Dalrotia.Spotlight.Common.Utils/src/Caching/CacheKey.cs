namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public class CacheKey : ICacheKey
    {
        private readonly string _key;

        public CacheKey(string key)
        {
            _key = key;
        }

        public override string ToString() => _key;

        public override bool Equals(object obj) => obj is CacheKey other && other._key == _key;

        public override int GetHashCode() => _key?.GetHashCode() ?? 0;
    }
}
