/*
 * Builds the list of folder-and-pattern rules that a junk-file scan uses for one user session.
 * GetRules sets the session id on the shared user-mode helper and then calls CreateRules.
 * CreateRules resolves each special folder through GetFolderPath, which asks the helper first and
 * falls back to the injected environment. Each resolved folder becomes a JunkSearchRule with a
 * category key and a file pattern. The rules are rebuilt on every call, and recycle-bin rules are
 * added only when GetSidValue can parse the given SID.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    /// <summary>
    /// The DryIoc attribute exports this class as the IJunkDefinitions implementation, so the
    /// container supplies both constructor arguments.
    /// </summary>
    [ExportEx(typeof(IJunkDefinitions))]
    public class JunkDefinitions : IJunkDefinitions
    {
        /// <summary>
        /// This helper has two roles here: GetRules writes its SessionId, and GetFolderPath reads
        /// per-session folder paths from it. The SessionId written by GetRules is still set on the
        /// helper after GetRules returns.
        /// </summary>
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        /// <summary>
        /// The type is written with its namespace because System.Environment is also in scope and
        /// is still used here for the SpecialFolder enum.
        /// </summary>
        private readonly Common.Utils.IEnvironment _environment;

        /// <summary>
        /// Neither argument is checked for null. A null dependency only surfaces when GetRules
        /// first touches it.
        /// </summary>
        public JunkDefinitions(IUserModeHelperBackend userModeHelperBackend, Common.Utils.IEnvironment environment)
        {
            // Stored for the lifetime of this instance, so every GetRules call on the instance
            // goes through the same helper object.
            _userModeHelperBackend = userModeHelperBackend;
            // Only read in GetFolderPath, as the fallback when the helper gives no path.
            _environment = environment;
        }

        /// <summary>
        /// sessionId picks whose folders are resolved, while userSid only affects the recycle-bin
        /// rules. For example, sessionId -1 is clamped to session 0, and a blank userSid still
        /// yields all the other rules.
        /// </summary>
        public IReadOnlyList<JunkSearchRule> GetRules(int sessionId, string userSid)
        {
            // Negative session ids are clamped to 0 before the helper is asked for folder paths.
            // Folder lookups in CreateRules depend on this session id, so it must be set before
            // CreateRules runs.
            _userModeHelperBackend.SessionId = Math.Max(0, sessionId);
            // The mutable List built by CreateRules is handed back typed as IReadOnlyList. Callers
            // see a new list on each call rather than a shared cached one.
            return CreateRules(userSid);
        }

        /// <summary>
        /// Each rule calls GetFolderPath separately, so the helper is queried once per folder-based
        /// rule rather than once per folder kind. A change in the helper's answer between calls
        /// would show up in later rules only.
        /// </summary>
        private List<JunkSearchRule> CreateRules(string userSid)
        {
            // Rules are kept in the order written here, and the recycle-bin rules are appended
            // after all of them. Some entries pair one folder with different patterns, for example
            // the Explorer folder with "*.*", "*.db" and "thumbcache_*.db". Suffixes are joined by
            // plain string concatenation, so "...\AppData\Local" + "Low\Sun\..." gives
            // "...\AppData\LocalLow\Sun\...". Likewise the Windows folder + "\..\AMD", as in
            // "C:\Windows\..\AMD", names "C:\AMD". An empty suffix means the pattern is matched in
            // the resolved folder itself. The last entry uses a fixed literal path and does not go
            // through GetFolderPath.
            var rules = new List<JunkSearchRule>
            {
                new JunkSearchRule("CAT_JUNK_SYSTEMCACHEFILES", GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer", @"*.*", true),

                // general um recommends temp path from registry HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\windows\\CurrentVersion\\explorer\\CommonData\\ApplicationData
                // but input from app is prefferred and logic is the same
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp",
                    @"*",
                    true,
                    0,
                    true),

                // HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\windows\\CurrentVersion\\explorer\\CommonData\\ApplicationData
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Temp",
                    @"*",
                    true,
                    0,
                    true),

                // HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\windows\\CurrentVersion\\explorer\\CommonData\\WindowsDirectory
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\temp",
                    @"*",
                    true,
                    0,
                    true),

                // general
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VMMLogs",
                    @"*.log"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\Microsoft.NET\Framework64\v4.0.30319\SetupCache",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Diagnostics",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\Logs\CBS",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCRASHDUMPS",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\SysWOW64\config\systemprofile\AppData\Local\CrashDumps",
                    @"*.dmp"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\WebCache.old",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\microsoft\media player\art cache\localmls",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\microsoft\media player\transcoded files cache",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\microsoft\windows\explorer",
                    @"*.db"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\system32\logfiles",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\syswow64\logfiles",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\modemlogs",
                    @"*.txt"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Google\Update\Offline",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Common Files\Windows Live\.cache",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPERRORREPORTS",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\WER",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPERRORREPORTS",
                    GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Microsoft\Windows\WER",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCRASHDUMPS",
                    GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Dumps",
                    @"*"),

                // apps
                // Second Life
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SecondLife\logs",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SecondLife\cache",
                    @"*"),

                // Microsoft Office
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Office\OffDiag",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\.libreoffice\3\user\uno_packages\cache",
                    @"thm*.tmp"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\ThumbCacheToDelete",
                    @"thm*.tmp"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer",
                    @"thumbcache_*.db",
                    false),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"",
                    @"IconCache.db",
                    false),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer",
                    @"thumbcache_*.db",
                    false),

                // Windows Live Mail - folder was located in common location, now is by default in user app folder, scan for both
                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows Mail",
                    @"*.jrs",
                    false),

                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows Mail",
                    @"*.log",
                    false),

                new JunkSearchRule(
                    "CAT_JUNK_APPBACKUPFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows Mail\Backup\old",
                    @"*"),

                // google
                new JunkSearchRule(
                    "CAT_JUNK_APPERRORREPORTS",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\CrashReports",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPCRASHDUMPS",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CrashDumps",
                    @"*.dmp"),
                // java
                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"Low\Sun\Java\Deployment\cache",
                    @"*"),

                // downloaded installations
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Downloaded Installations",
                    @"*"),

                // dropbox
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Dropbox\logs",
                    @"*.txt"),

                // notepad++
                new JunkSearchRule(
                    "CAT_JUNK_APPBACKUPFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Notepad++\backup",
                    @"*"),

                // pgp
                new JunkSearchRule(
                    "CAT_JUNK_APPCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PGP Corporation\PGP\Cache",
                    @"*"),

                // skype
                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Skype\My Skype Received Files",
                    @"*"),

                // antivir desktop - don't rm license file
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Dalrotia\AntiVir Desktop\LOGFILES",
                    @"*.log"),

                // teamviewer
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\TeamViewer",
                    @"*.log"),

                // skype
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SkypePM",
                    @"*.ezlog"),

                // adobe
                new JunkSearchRule(
                    "CAT_JUNK_APPLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Adobe\Updater6",
                    @"*.log"),

                // windows update
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\SoftwareDistribution\Download",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\ie7Updates",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\ie8Updates",
                    @"*"),

                // prefetch
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCACHEFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\Prefetch",
                    @"*.pf"),

                // minidump
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCRASHDUMPS",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\Minidump",
                    @"*.*"),

                // crashdump
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMCRASHDUMPS",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"",
                    @"Memory*.DMP",
                    false),

                // logs
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\SoftwareDistribution\DataStore\Logs",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"",
                    @"*.log",
                    false),

                // backup files
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMBACKUPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"",
                    @"*.bak",
                    false),

                // system logs
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"",
                    @"log.txt",
                    false),

                // scan logs
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"",
                    @"scanndisk*.log",
                    false),

                // system logs
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\System32\LogFiles",
                    @"*.*"),

                // debug files
                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\Debug",
                    @"*.log"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\Debug",
                    @"*.lo_"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\system32\WEBM\Logs",
                    @"*.log"),

                new JunkSearchRule(
                    "CAT_JUNK_SYSTEMLOGFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\system32\WEBM\Logs",
                    @"*.lo_"),

                // temp files
                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\..\AMD",
                    @"*"),

                // drivers
                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\..\AMD",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\..\NVIDIA",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.Windows) + @"\..\ATI",
                    @"*"),

                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\NVIDIA Corporation\Netservice\",
                    @"*.exe"),

                // Other system temp drive
                new JunkSearchRule(
                    "CAT_JUNK_APPTEMPFILES",
                    @"c:\\Temp",
                    @"*")
            };

            // recycle bin
            var sidValue = GetSidValue(userSid);
            // If the SID is missing or can't be parsed, recycle-bin rules are left out entirely.
            // The remaining rules are still returned.
            if (!string.IsNullOrWhiteSpace(sidValue))
            {
                // desktop.ini is skipped by file name in every subfolder of the recycle bin,
                // because the rule is recursive. This single list instance is shared by all 26
                // rules.
                var excluded = new List<string> { "desktop.ini" };

                // One rule is built per drive letter a through z, whether or not the drive exists.
                // The scanner later drops paths that are not on a ready fixed drive. For example,
                // 26 rules are built, but with only C: fixed, only "c:\$Recycle.Bin\<sid>" is
                // searched.
                for (var letter = 'a'; letter <= 'z'; letter++)
                {
                    // The arguments are the category, the path, the pattern "*", recursive true,
                    // and the excluded file-name list.
                    rules.Add(new JunkSearchRule("CAT_JUNK_RECYCLEBIN", $"{letter}:\\$Recycle.Bin\\{sidValue}", @"*", true, excluded));
                }
            }

            // The result holds the fixed rules above plus either zero or exactly 26 recycle-bin
            // rules, depending on whether the SID parsed.
            return rules;
        }

        /// <summary>
        /// Returns the canonical string form of the SID, or null when the input is blank or not a
        /// valid SID string. This means only a parsed SID value is ever placed into a recycle-bin
        /// path.
        /// </summary>
        private static string GetSidValue(string userSid)
        {
            // Whitespace-only input counts as missing, so "   " returns null without attempting a
            // parse.
            if (string.IsNullOrWhiteSpace(userSid))
            {
                // A null result makes CreateRules skip the whole recycle-bin block.
                return null;
            }

            // Surrounding spaces are trimmed first so that they alone do not cause a parse
            // failure. For example, " S-1-5-18 " becomes "S-1-5-18" before SecurityIdentifier sees
            // it.
            try
            {
                // Building a SecurityIdentifier validates the text and normalises it. Malformed
                // input throws ArgumentException, which is caught below.
                return new SecurityIdentifier(userSid.Trim()).Value;
            }
            catch (ArgumentException)
            {
                // Only ArgumentException is turned into null. Any other exception type from the
                // constructor propagates out of GetRules.
                return null;
            }
        }

        /// <summary>
        /// The folder is first resolved through the user-mode helper for the current session, so
        /// per-user folders point at that session's user. The process environment is used only when
        /// the helper returns null or empty.
        /// </summary>
        private string GetFolderPath(Environment.SpecialFolder folder)
        {
            // GetShlVar is asked with the SpecialFolder value itself. Its answer depends on the
            // SessionId that GetRules set before CreateRules started.
            var path = _userModeHelperBackend.GetShlVar(folder);

            // An empty result from the helper is treated the same as no answer. If both sources
            // are empty, the rule path collapses to its bare suffix, for example "\Temp".
            if (string.IsNullOrEmpty(path))
            {
                // The fallback goes through the injected IEnvironment abstraction, not
                // System.Environment directly, so tests or hosts can supply their own folder
                // paths.
                path = _environment.GetFolderPath(folder);
            }

            // The path is returned without normalising trailing separators. Since most suffixes
            // start with a backslash, a path that already ended in one would produce a doubled
            // separator in the rule.
            return path;
        }
    }
}
