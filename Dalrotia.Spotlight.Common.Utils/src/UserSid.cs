/*
 * Resolves a Windows account name to a SID string with three lookups in turn, each falling back to
 * the next. The first calls LookupAccountName and ConvertSidToStringSid through P/Invoke. The
 * second uses NTAccount.Translate. The third scans the ProfileList registry key for a profile
 * folder named after the user, and returns an empty string if none matches. A reverse helper
 * translates a SID string back to an account name.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class UserSid
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(UserSid));

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after the call.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool LookupAccountName(
            [In, MarshalAs(UnmanagedType.LPTStr)] string systemName,
            [In, MarshalAs(UnmanagedType.LPTStr)] string accountName,
            IntPtr sid,
            ref int cbSid,
            StringBuilder referencedDomainName,
            ref int cbReferencedDomainName,
            out int use);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ConvertSidToStringSid(
            IntPtr sid,
            [In, Out, MarshalAs(UnmanagedType.LPTStr)] ref string pStringSid);

        /// <summary>
        /// A null or empty name returns empty at once, without trying any fallback.
        /// </summary>
        public static string GetUserSid(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                Logger.Error("Can't get sid: userName is null or empty");
                return string.Empty;
            }

            try
            {
                var sid = IntPtr.Zero;
                var cbSid = 0;
                var cbDomainName = 0;
                var referencedDomainName = new StringBuilder();
                var error = 0;

                string sidString = string.Empty;

                // set domain name length to zero to query for required buffer size
                LookupAccountName(null, userName, sid, ref cbSid, referencedDomainName, ref cbDomainName, out var accountType);
                // With zero sizes, the first call is expected to fail with
                // ERROR_INSUFFICIENT_BUFFER and report the needed sizes in cbSid and cbDomainName.
                // Any other code goes straight to the fallback.
                error = Marshal.GetLastWin32Error();
                if (error != ScManager.ERROR_INSUFFICIENT_BUFFER) // "The data area passed to a system call is too small."
                {
                    Logger.Error("Unable to lookup account name (1): {Error}", error);
                    return FailbackUserSid(userName);
                }

                // set domain name length to required size
                referencedDomainName = new StringBuilder(cbDomainName);
                // This unmanaged buffer is freed explicitly on the success path and on each
                // failure branch below.
                sid = Marshal.AllocHGlobal(cbSid);

                // lookup the SID for the account
                var result = LookupAccountName(null, userName, sid, ref cbSid, referencedDomainName, ref cbDomainName, out accountType);
                // Second call fills the SID buffer and the domain name using the sizes from the
                // first call.
                if (!result)
                {
                    error = Marshal.GetLastWin32Error();
                    Marshal.FreeHGlobal(sid);
                    Logger.Error("Unable to lookup account name (2): {Error}", error);
                    return FailbackUserSid(userName);
                }

                // Convert the SID binary to its string representation
                result = ConvertSidToStringSid(sid, ref sidString);
                if (!result)
                {
                    error = Marshal.GetLastWin32Error();
                    Marshal.FreeHGlobal(sid);
                    Logger.Error("Unable to convert binary SID to string: {Error}", error);
                    return FailbackUserSid(userName);
                }

                Marshal.FreeHGlobal(sid);
                Logger.Verbose("GetUserSid: {UserName} => {SidString}", userName, sidString);
                return sidString;
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Error getting user SID.");
                return FailbackUserSid(userName);
            }
        }

        /// <summary>
        /// Unlike GetUserSid, this has no fallback: exceptions from parsing the SID string or from
        /// translation reach the caller.
        /// </summary>
        public static string GetUserNameBySid(string userSid)
        {
            return new SecurityIdentifier(userSid).Translate(typeof(NTAccount)).ToString();
        }

        /// <summary>
        /// Second stage: .NET account translation, which hands over to the registry scan on a null
        /// or empty result or on any exception.
        /// </summary>
        private static string FailbackUserSid(string userName)
        {
            try
            {
                var sid = new NTAccount(userName).Translate(typeof(SecurityIdentifier));
                if (sid == null || string.IsNullOrEmpty(sid.ToString()))
                {
                    Logger.Warning("Unable to get user security identifier");
                    return FailbackToRegistryLookup(userName);
                }
                Logger.Verbose("GetUserSidFailback: {UserName} => {Identifier}", userName, sid);
                return sid.ToString();
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Error getting user SID with failback");
                return FailbackToRegistryLookup(userName);
            }
        }

        /// <summary>
        /// Last stage: ProfileList subkeys are named by SID, so the name of the first subkey whose
        /// ProfileImagePath ends in "\" plus the user name is returned. For example,
        /// "C:\Users\Name" matches "name". If the key is missing, the loop runs over nothing and
        /// the result is empty.
        /// </summary>
        private static string FailbackToRegistryLookup(string userName)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList", false))
                {
                    var names = key?.GetSubKeyNames();
                    foreach (var name in names ?? Enumerable.Empty<string>())
                    {
                        // A missing value yields null, and a non-string value becomes null through
                        // the "as" cast; both simply fail the match.
                        var imgPath = Registry.GetValue(
                            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + name,
                            "ProfileImagePath", null) as string;

                        // Matches the last folder of the profile path and ignores case. The first
                        // match in subkey order is the one returned.
                        if (imgPath?.EndsWith(@"\" + userName, StringComparison.InvariantCultureIgnoreCase) ?? false)
                        {
                            Logger.Verbose("FailbackRegistry: {UserName} => {Sid}", userName, name);
                            return name;
                        }
                    }
                }

                Logger.Warning("Sid not found in registry");
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Error looking up sid in registry");
            }

            return string.Empty;
        }
    }
}
