/*
 * Supplies an "Is Admin User" telemetry property from a cached result of whether a session's user
 * is in the administrator role. Session logon and unlock events replace the cache with the result
 * for that session. A logoff clears it only when it is the cached session. The first GetProperties
 * call fills an empty cache from the active user session. When no result is available, no property
 * is emitted.
 */
using System;
using DryIocAttributes;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Security.Principal;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils;
using Newtonsoft.Json;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    [ExportEx(typeof(ISessionChangedHandler))]
    internal class UserRoleProvider : IDynamicPropertiesProvider, ISessionChangedHandler
    {
        private readonly IImpersonate _impersonate;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UserRoleProvider>(Component.Common);

        /// <summary>
        /// Holds the session ID together with its admin result, so that a logoff for a different
        /// session leaves the cache as it is.
        /// </summary>
        private Maybe<(UInt32 SessionId, bool IsAdmin)> _isAdminCache;
        /// <summary>
        /// 0 until the first GetProperties call, then 1. It is set through Interlocked.
        /// </summary>
        private int _isCacheInitialized = 0;

        public UserRoleProvider(IImpersonate impersonate)
        {
            _impersonate = impersonate;
        }

        public double Priority => 150;

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            var cache = GetCachedOrInitialize();
            return cache.Match(
                cachedData => new Dictionary<string, object> { ["Is Admin User"] = cachedData.IsAdmin },
                Enumerable.Empty<KeyValuePair<string, object>>
            );
        }

        /// <summary>
        /// Unlock also refreshes the cache, so the admin result follows whichever session last
        /// became active. The query may return no value, and in that case the cache is set to
        /// empty.
        /// </summary>
        public void HandleSessionChange(SessionChangeReason reason, UInt32 sessionId)
        {
            if (reason == SessionChangeReason.SessionLogon || reason == SessionChangeReason.SessionUnlock)
            {
                _logger.Verbose("Setting user role cache for session ID {SessionId}", sessionId);
                _isAdminCache = _impersonate.IsUserSessionInAdministratorRole(sessionId)
                    .Select(isAdmin => (SessionId: sessionId, IsAdmin: isAdmin));
            }
            else if (reason == SessionChangeReason.SessionLogoff)
            {
                if (_isAdminCache.HasValue(cache => cache.SessionId == sessionId))
                {
                    _logger.Verbose("Clearing user role cache for session ID {SessionId}", sessionId);
                    _isAdminCache = Maybe.None;
                }
            }
        }

        private Maybe<(uint SessionId, bool IsAdmin)> GetCachedOrInitialize()
        {
            // NOTE: We currently don't support multiple
            // subscribers, so we simply initialize the cache to the
            // data of the currently active user.
            // Maybe we will use this method in the future to gather
            // multi-user metrics.
            if (Interlocked.CompareExchange(ref _isCacheInitialized, 1, 0) == 0)
            {
                // A session event may already have filled the cache, and then the active-session
                // query is skipped. This fallback runs only once. If it finds nothing, the cache
                // stays empty until a logon or unlock event.
                if (!_isAdminCache.HasValue())
                {
                    _isAdminCache = _impersonate.IsActiveUserSessionInAdministratorRole();
                }
            }

            return _isAdminCache;
        }
    }
}
