/*
 * Builds settings objects backed by registry storage through IRegistry. There is one global
 * settings instance for the product key, and per-user settings live under a key derived from the
 * user's SID. The global instance is created on first use and then shared. Per-user storage is
 * cached by SID, while each GetUser call wraps it in a new Settings object. GetCurrentActiveUser
 * chains the impersonation lookups into GetUser.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Principal;

namespace Dalrotia.Spotlight.Service.Core.Settings
{
    [ExportEx(typeof(ISettingsFactory))]
    public class HostSettingsFactory : ISettingsFactory
    {
        public HostSettingsFactory(
            IImpersonate impersonate,
            IRegistry registry)
        {
            _impersonate = impersonate;
            _registry = registry;

            // Lazy defers creating the registry storage until GetGlobal is first called; the
            // default Lazy mode creates it once even under concurrent calls.
            _globalSettings = new Lazy<GlobalSettings>(() => new GlobalSettings(new DirectAccessRegistryStorage(_registry, ProductDefinitions.RegKey)));
        }

        /// <summary>
        /// These exports make the instance returned here also resolvable as IGlobalSettings and
        /// IReadOnlyGlobalSettings.
        /// </summary>
        [ExportEx(typeof(IGlobalSettings))] 
        [ExportEx(typeof(IReadOnlyGlobalSettings))]
        public GlobalSettings GetGlobal() => _globalSettings.Value;

        public ISettings GetUser(WindowsIdentity user)
        {
            Guard.NotNull(user, nameof(user));
            return new Common.Utils.Settings.Settings(GetSettings(user));
        }

        /// <summary>
        /// The settings of the user logged on to the active session; None without an active session
        /// or when its identity has no SID.
        /// </summary>
        public Maybe<ISettings> GetCurrentActiveUser() =>
            _impersonate.GetActiveSessionId()
                .Select(sessionId => _impersonate.GetIdentityFromSession(sessionId))
                .Where(identity => identity.User != null)
                .Select(GetUser);

        private IKeyValueStorage GetSettings(WindowsIdentity user)
        {
            // User is null for identities with no SID, and such identities are rejected with
            // ArgumentException.
            var sid = user.User?.Value;
            if (sid == null)
            {
                throw new ArgumentException("Cannot read user settings. Invalid user.", nameof(user));
            }

            // Repeated lookups for the same SID reuse one storage object, while the Settings
            // wrapper is new on every GetUser call.
            if (_userSettings.TryGetValue(sid, out IKeyValueStorage settings))
            {
                return settings;
            }

            settings = new DirectAccessRegistryStorage(_registry, ProductDefinitions.UserRegKeyForUser(sid));
            _userSettings[sid] = settings;

            return settings;
        }

        private readonly IDictionary<string, IKeyValueStorage> _userSettings = new ConcurrentDictionary<string, IKeyValueStorage>();
        private readonly IImpersonate _impersonate;
        private readonly IRegistry _registry;
        private readonly Lazy<GlobalSettings> _globalSettings;
    }
}
