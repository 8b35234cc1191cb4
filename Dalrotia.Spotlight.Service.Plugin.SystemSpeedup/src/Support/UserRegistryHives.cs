/*
 * Mounts other users' NTUSER.DAT registry hives under the Users registry root, each under its SID,
 * and unmounts them again. Load and UnloadAll first enable the restore and backup privileges on
 * the process token through GetPrivileges. Until one attempt succeeds, each call tries again.
 * LoadedKeys records the hives this class mounted: Load adds to it and skips SIDs already in it,
 * and UnloadAll unloads each one and clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public static class UserRegistryHives
    {
        /// <summary>
        /// Parent folder of the PUBLIC folder, used as the folder holding the user profiles; each
        /// hive path is this folder, then the user name, then NTUSER.DAT.
        /// </summary>
        private static readonly string UsersDirectory = Path.GetDirectoryName(Environment.GetEnvironmentVariable("PUBLIC"));

        private const int TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const int TOKEN_QUERY = 0x0008;
        private const int SE_PRIVILEGE_ENABLED = 0x00000002;
        private const string SE_RESTORE_NAME = "SeRestorePrivilege";
        private const string SE_BACKUP_NAME = "SeBackupPrivilege";
        private const int ERROR_SUCCESS = 0x00000000;

        /// <summary>
        /// Set only after both privileges were enabled; while false, each Load and UnloadAll call
        /// retries.
        /// </summary>
        private static bool _gotPrivileges = false;

        /// <summary>
        /// SIDs mounted by Load, the only hives UnloadAll unloads.
        /// </summary>
        private static readonly HashSet<string> LoadedKeys = new HashSet<string>();

        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(UserRegistryHives));

        public static bool Load(IRegistry registry, string userName)
        {
            Logger.Debug("Load registry hive for user {UserName}", userName);

            if (!_gotPrivileges && !GetPrivileges())
            {
                return false;
            }

            var sid = registry.GetSidByUserName(userName);

            // An unknown user yields no SID and a false result before any file is touched.
            if (string.IsNullOrEmpty(sid))
            {
                return false;
            }

            // Repeated loads for one user mount the hive once and report success each time.
            if (LoadedKeys.Contains(sid))
            {
                return true;
            }

            var fileName = Path.Combine(UsersDirectory, userName, "NTUSER.DAT");
            Log.Information("Load file {FileName}", fileName);

            var status = RegLoadKey(RegistryRoot.Users.GetHandle(), sid, fileName);
            if (status == ERROR_SUCCESS)
            {
                // Only successful loads are recorded, so a failed load is tried again on the next
                // call.
                LoadedKeys.Add(sid);
                return true;
            }
            else
            {
                Logger.Error("Can't load user registry hive, error = {Result}", status);
                return false;
            }
        }

        public static void UnloadAll()
        {
            if (!_gotPrivileges && !GetPrivileges())
            {
                return;
            }

            // Failures are logged and the loop goes on. LoadedKeys is cleared afterwards either
            // way, so a hive that failed to unload is not retried.
            foreach (var key in LoadedKeys)
            {
                Log.Information("Unload registry hive for user sid {Key}", key);

                var status = RegUnLoadKey(RegistryRoot.Users.GetHandle(), key);

                if (status != ERROR_SUCCESS)
                {
                    Logger.Error("Can't unload user registry hive {Key}, error = {Result}", key, status);
                }
            }

            LoadedKeys.Clear();
        }

        private static bool GetPrivileges()
        {
            try
            {
                long tmpLuidValue = 0L;

                // One variable is reused for both LUIDs; this works because each struct
                // initializer copies its current value.
                if (!LookupPrivilegeValue(null, SE_RESTORE_NAME, ref tmpLuidValue))
                {
                    throw new Exception("Failed to get luid of restore privilege");
                }

                // Each TokenPrivileges holds one LUID with the enabled attribute, so each
                // AdjustTokenPrivileges call enables exactly one privilege.
                var tpResotre = new TokenPrivileges
                {
                    PrivilegeCount = 1,
                    Attributes = SE_PRIVILEGE_ENABLED,
                    Luid = tmpLuidValue
                };

                if (!LookupPrivilegeValue(null, SE_BACKUP_NAME, ref tmpLuidValue))
                {
                    throw new Exception("Failed to get luid of backup privilege");
                }

                var tpBackup = new TokenPrivileges
                {
                    PrivilegeCount = 1,
                    Attributes = SE_PRIVILEGE_ENABLED,
                    Luid = tmpLuidValue
                };

                IntPtr currentProcess = IntPtr.Zero;

                if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref currentProcess))
                {
                    throw new Exception("Failed to open process token");
                }

                // The zero arguments leave other privileges unchanged and ask for no previous
                // state to be returned.
                if (!AdjustTokenPrivileges(currentProcess, 0, ref tpResotre, Marshal.SizeOf(typeof(TokenPrivileges)), 0, 0))
                {
                    throw new Exception("Failed to acquire restore privilege");
                }

                if (!AdjustTokenPrivileges(currentProcess, 0, ref tpBackup, Marshal.SizeOf(typeof(TokenPrivileges)), 0, 0))
                {
                    throw new Exception("Failed to acquire backup privilege");
                }

                // Reached only when every step succeeded. Any failure throws into the catch, which
                // logs and returns false, leaving the flag clear.
                _gotPrivileges = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed getting privileges, error: {Message}", ex.Message);

                return false;
            }

            return true;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern bool OpenProcessToken(IntPtr processHandle,
            int desiredAccess,
            ref IntPtr tokenHandle);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern bool LookupPrivilegeValue(string lpSystemName,
            string lpName,
            ref long luid);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern bool AdjustTokenPrivileges(IntPtr tokenHandle,
            int disableAllPrivileges,
            [MarshalAs(UnmanagedType.Struct)] ref TokenPrivileges newState,
            int bufferLength,
            int previousState,
            int returnLength);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegLoadKey(uint hKey, string lpSubKey, string lpFile);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegUnLoadKey(uint hKey, string lpSubKey);

        /// <summary>
        /// Managed layout of a one-entry TOKEN_PRIVILEGES: the count, a LUID, then its attribute
        /// flags. Packing to 4 places the 64-bit LUID right after the 4-byte count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        struct TokenPrivileges
        {
            public int PrivilegeCount;
            public long Luid;
            public int Attributes;
        }
    }
}
