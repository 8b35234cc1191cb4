/*
 * Keeps cache entries in the Cache section of the global settings. Each entry is wrapped in a
 * CacheObject that records the value, the write time from the clock and an optional timeout. Every
 * key goes through Normalize before it reaches the settings store. Get returns only entries valid
 * at the current clock time. GetRawValue returns them regardless and logs whether they are
 * expired.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Licensing.Cache
{
    [ExportEx(typeof(IRegistryCache))]
    internal class RegistryCache : IRegistryCache
    {
        private readonly IGlobalSettings _settings;
        const SettingsSections CacheSection = SettingsSections.Cache;
        private readonly Regex _disallowedCharacters = new Regex(@"\W", RegexOptions.Compiled); // matches anything that is not [a-zA-Z0-9_]
        
        private readonly IClock _clock;
        private readonly IDelicateLogger _logger;

        public RegistryCache(IGlobalSettings settings, IClock clock, IDelicateLoggerFactory loggerFactory)
        {
            this._settings = settings;
            _clock = clock;
            _logger = loggerFactory.CreateLogger<RegistryCache>();
        }

        public Maybe<T> Get<T>(string key)
        {
            // Reads the entry, drops it if it is not valid at the clock's current time, then
            // unwraps the value. The caller's key, not the normalized one, is logged.
            var val = _settings.Read<CacheObject<T>>(CacheSection, Normalize(key))
                .Where(cacheObj => cacheObj.IsValidAt(_clock.UtcNow))
                .OfType<CacheObject<T>>()
                .Select(cacheObj => cacheObj.Value);

            val.Match(val => _logger.LogCacheHit(key, val), () => _logger.LogCacheMiss(key));
            return val;
        }

        public Maybe<CacheObject<T>> GetRawValue<T>(string key)
        {
            var val = _settings.Read<CacheObject<T>>(CacheSection, Normalize(key))
                .OfType<CacheObject<T>>();

            val.Match(val => _logger.LogCacheHit(key, val.Value, val.IsValidAt(_clock.UtcNow) == false), () => _logger.LogCacheMiss(key));
            return val;
        }

        /// <summary>
        /// The write time comes from the same clock that Get checks validity against.
        /// </summary>
        public void Put<T>(string key, T value, TimeSpan? expirationTimeout = default)
        {
            _logger.LogCachePut(key, value);
            _settings.Write(CacheSection, Normalize(key), new CacheObject<T>(value, _clock.UtcNow, expirationTimeout));
        }

        public void Clear(string key)
        {
            _logger.Information("Cache key CLEAR: {key}", key);
            _settings.Delete(CacheSection, Normalize(key));
        }

        /// <summary>
        /// The predicate sees stored setting names, which are already normalized, so it must match
        /// forms like "a.b" rather than "a/b". Names are collected with ToList before any delete.
        /// </summary>
        public void ClearMany(Expression<Func<string, bool>> keyPredicate)
        {
            Func<string, bool> predicate = keyPredicate.Compile(); // translates the expression tree into a function that can be executed
            var keysToDelete = _settings.ReadAll(CacheSection).Select(setting => setting.Name)
                .Where(key => predicate(key)).ToList();
            
            _logger.Information("Multiple Cache keys CLEAR: {keys}", string.Join("; ", keysToDelete));
            keysToDelete.ForEach(key => _settings.Delete(CacheSection, key));
        }

        public void ClearAll()
        { 
            var keysToDelete = _settings.ReadAll(CacheSection).Select(setting => setting.Name).ToList();
            
            _logger.Information("Clearing all keys");
            keysToDelete.ForEach(key => _settings.Delete(CacheSection, key));
        }

        /// <summary>
        /// Replaces each non-word character with a dot and trims dots from both ends, so "/user@x/"
        /// becomes ".user.x." and then "user.x". Different keys can share a name: "a/b" and "a-b"
        /// both become "a.b".
        /// </summary>
        private string Normalize(string key)
        {
            return _disallowedCharacters.Replace(key, ".").Trim('.');
        }
    }
}
