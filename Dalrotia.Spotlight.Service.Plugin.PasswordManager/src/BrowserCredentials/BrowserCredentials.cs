using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Microsoft.Data.Sqlite;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.BrowserCredentials
{
    /// <summary>
    /// Reads the logins the active user saved in Chrome's default profile ("Login Data", an SQLite
    /// file that Chrome keeps open, so a copy is read). No user or no file gives an empty list.
    /// </summary>
    [ExportEx(typeof(IBrowserCredentials))]
    internal sealed class BrowserCredentials : IBrowserCredentials
    {
        private const string ProfileListKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\";
        private const string LoginDataPath = @"AppData\Local\Google\Chrome\User Data\Default\Login Data";

        private readonly IImpersonate _impersonate;
        private readonly IRegistry _registry;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BrowserCredentials>();

        public BrowserCredentials(IImpersonate impersonate, IRegistry registry)
        {
            _impersonate = impersonate;
            _registry = registry;
        }

        public IReadOnlyCollection<BrowserCredential> ReadPasswords()
        {
            var credentials = new List<BrowserCredential>();
            if (!_impersonate.GetActiveUserSid().TryGetValue(out var sid))
            {
                _logger.Warning("No active user to read browser credentials of");
                return credentials;
            }

            var profile = _registry.GetStringValue(ProfileListKey + sid, "ProfileImagePath");
            var loginData = string.IsNullOrEmpty(profile) ? null : Path.Combine(profile, LoginDataPath);
            if (loginData == null || !File.Exists(loginData))
            {
                return credentials;
            }

            var copy = Path.GetTempFileName();
            try
            {
                File.Copy(loginData, copy, true);
                using (var connection = new SqliteConnection($"Data Source={copy};Mode=ReadOnly"))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "SELECT origin_url, username_value FROM logins WHERE blacklisted_by_user = 0";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            credentials.Add(new BrowserCredential { Origin = reader.GetString(0), UserName = reader.GetString(1) });
                        }
                    }
                }
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                File.Delete(copy);
            }

            return credentials;
        }
    }
}
