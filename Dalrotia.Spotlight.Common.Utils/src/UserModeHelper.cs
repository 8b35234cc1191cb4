/*
 * Records a user's environment variables and shell folder paths in a per-session text file, and
 * reads them back so code in another context can resolve that user's values. WriteSessionFile
 * writes lines of the form "%name% = value" under section headers to "<session id>.usp" in a
 * folder under the public directory. Each lookup reloads that file into _envList under
 * _envListLock and parses an entry by the two characters after its '='. When the file is missing
 * and a ready handler is given, a SessionFileWatcher callback retries the load until it succeeds,
 * then stops the watcher and raises SessionReady. Static helpers list session ids from file names
 * and find a session by user name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32.SafeHandles;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    public sealed class UserModeHelper : IDisposable
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<UserModeHelper>();
        private static readonly string SessionDir = ProductDefinitions.ProductName + " Sessions";
        private const string SessionFileExtension = ".usp";

        /// <summary>
        /// Session whose file every instance lookup reads; the parameterless constructor uses the
        /// current process's session.
        /// </summary>
        private readonly int _sessionId;
        /// <summary>
        /// Serializes file reads and scans of _envList, which is replaced whole on each successful
        /// load.
        /// </summary>
        private readonly object _envListLock = new object();
        /// <summary>
        /// May be null; when set, GetEnvironmentVariables builds the environment from this token
        /// instead of the current process.
        /// </summary>
        private readonly SafeAccessTokenHandle _userToken;
        /// <summary>
        /// Lines of the last successfully loaded session file; a failed or empty load leaves the
        /// previous list in place.
        /// </summary>
        private List<string> _envList;
        private SessionFileWatcher _sessionFileWatcher;

        private event SessionReadyHandler SessionReady;

        /// <summary>
        /// If the "public" variable is unset, the result is the bare relative folder name.
        /// </summary>
        public static string FullSessionDir => Path.Combine(Environment.GetEnvironmentVariable("public") ?? string.Empty, SessionDir);

        public UserModeHelper(SessionReadyHandler readyEvent = null)
            : this(Process.GetCurrentProcess().SessionId, null, readyEvent)
        {
        }

        public UserModeHelper(int sessionId, SessionReadyHandler readyEvent = null)
            : this(sessionId, null, readyEvent)
        {
        }

        /// <summary>
        /// The session file is loaded here, so a supplied handler may already be running on a
        /// thread-pool task before the constructor returns.
        /// </summary>
        public UserModeHelper(int sessionId, SafeAccessTokenHandle userToken, SessionReadyHandler readyEvent = null)
        {
            _sessionId = sessionId;
            _userToken = userToken;

            CheckSessionReady(readyEvent);
        }

        public string GetEnvironmentVar(string variable)
        {
            // Reloads the file on every call; if it is missing or empty the name is returned
            // unchanged, e.g. "%username%".
            return !LoadEnvVarList(_sessionId) ? variable : GetEnvironmentVar(_envList, variable);
        }

        public string GetEnvironmentVar(List<string> lst, string variable)
        {
            // Names without a leading '%' are wrapped, so "os" and "%os%" both look for "%os%".
            var findVariable = variable[0] == '%' ? variable: "%" + variable + "%";

            lock (_envListLock)
            {
                // Case-insensitive prefix match; the first matching line wins.
                var envVar = lst.FirstOrDefault(item => item.StartsWith(findVariable, StringComparison.OrdinalIgnoreCase));

                if (string.IsNullOrEmpty(envVar))
                {
                    Logger.Error("Variable is not found: {Variable}", findVariable);
                    return variable;
                }

                var findEqual = envVar.IndexOf("=", StringComparison.Ordinal);
                if (findEqual < 0)
                {
                    Logger.Error("Incorrect format of the umh-file for variable");
                    return variable;
                }

                // The value starts two characters after '=', skipping "= ". Example: "%os% =
                // Windows_NT" has '=' at index 5 and length 17, so the substring starts at 7 with
                // length 17 - 5 - 2 = 10, giving "Windows_NT".
                var endValue = envVar.Length - findEqual - 2;
                return envVar.Substring(findEqual + 2, endValue);
            }
        }

        public List<string> GetDownloadsFolder()
        {
            // The entry uses the same "%name% = value" form as the environment lines, so
            // ExpandEnvironmentVariables and GetEnvironmentVar can resolve "%downloads%".
            return new List<string> { "[Downloads]", "%downloads%" + " = " + ShellFolder.GetDownloadsPath() };
        }

        public string GetShlVar(Environment.SpecialFolder folder)
        {
            if (!LoadEnvVarList(_sessionId))
                return string.Empty;

            // Folder lines are keyed by the enum's numeric value, e.g. UserProfile (40) gives "40
            // =".
            var findFolder = ((int)folder).ToString() + " =";
            lock (_envListLock)
            {
                // The trailing " =" in the key stops "4 =" from matching a "40 = ..." line; the
                // match is ordinal and ignores leading whitespace.
                var envVar = _envList.FirstOrDefault(item => item.TrimStart().StartsWith(findFolder));

                if (string.IsNullOrEmpty(envVar))
                {
                    Logger.Error("Folder is not found: {Folder}", findFolder);
                    return string.Empty;
                }

                var findEqual = envVar.IndexOf("=", StringComparison.Ordinal);
                if (findEqual < 0)
                {
                    Logger.Error("Incorrect format of the umh-file for folder");
                    return string.Empty;
                }

                // Same two-character skip past "= " as in GetEnvironmentVar.
                var endValue = envVar.Length - findEqual - 2;
                return envVar.Substring(findEqual + 2, endValue);
            }
        }

        /// <summary>
        /// Returns empty for a negative id; otherwise creates the session directory if it is
        /// missing, as a side effect.
        /// </summary>
        public static string GetUserVarsFileName(int sessionId)
        {
            var dir = FullSessionDir;
            if (string.IsNullOrEmpty(dir) || sessionId < 0)
                return string.Empty;

            if (!Directory.Exists(dir))
                FileUtils.CreateDirectory(dir);

            return Path.Combine(dir, sessionId + SessionFileExtension);
        }

        public string GetUserVarsFileName()
        {
            return GetUserVarsFileName(_sessionId);
        }

        /// <summary>
        /// Overwrites the file with UTF-16 text. All errors, including the SecurityException below,
        /// are logged rather than thrown, so callers cannot tell whether anything was written.
        /// </summary>
        public void WriteSessionFile()
        {
            try
            {
                var fileName = this.GetUserVarsFileName();

                if (!string.IsNullOrEmpty(fileName))
                {
                    var envVarLst = GetEnvVarsForSessionFile();
                    envVarLst.AddRange(ShellFolder.GetShellVariables());
                    envVarLst.AddRange(GetDownloadsFolder());

                    // An existing file must pass IsActualFileName before it is overwritten;
                    // otherwise nothing is written.
                    if (File.Exists(fileName) && !FileSystemSecurityHelper.IsActualFileName(fileName))
                    {
                        throw new SecurityException("Invalid environment variables file");
                    }

                    FileUtils.CreateDirectory(Path.GetDirectoryName(fileName));
                    File.WriteAllLines(fileName, envVarLst.ToArray(), Encoding.Unicode);
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Can't write environment variables, error = {Message}", exc.Message);
            }
        }

        /// <summary>
        /// Runs for each watcher event; while the file still fails to load, watching continues, and
        /// the first successful load raises SessionReady once.
        /// </summary>
        private void OnSessionDirChanged(object sender, FileSystemEventArgs e)
        {
            Logger.Verbose("OnSessionDirChanged session {SessionId} @ {FullPath}", _sessionId, string.IsNullOrEmpty(e.FullPath) ? "NULL" : e.FullPath);

            if (LoadEnvVarList(_sessionId))
            {
                // Do not watch dir anymore
                _sessionFileWatcher?.Stop();
                _sessionFileWatcher = null;
                SessionReady?.Invoke(_sessionId);
            }
        }

        public string GetSessionFileName()
        {
            return GetSessionFileName(_sessionId);
        }

        public string GetUserName()
        {
            return GetEnvironmentVar("%username%");
        }

        /// <summary>
        /// Reads the given session's file without touching _envList; if that file is missing the
        /// list is empty and "%username%" comes back unchanged.
        /// </summary>
        public string GetUserNameFromSession(int sessionId)
        {
            var file = LoadEnvVarListFromFile(sessionId);
            return GetEnvironmentVar(file, "%username%");
        }

        /// <summary>
        /// Probes session ids 1 to 99 with a case-sensitive match. Returns 0 for an empty name and
        /// -1 when no session matches.
        /// </summary>
        public static int GetSessionIdByUsername(string username)
        {
            if (string.IsNullOrEmpty(username))
                return 0;

            for (var sessionId = 1; 100 > sessionId; sessionId++)
            {
                var fileName = GetSessionFileName(sessionId);
                // With no handler, the probe helper starts no watcher, and disposing it has
                // nothing to stop.
                using (var helper = new UserModeHelper(sessionId))
                {
                    if (File.Exists(fileName) && username.Equals(helper.GetUserName()))
                        return sessionId;
                }
            }

            return -1;
        }

        /// <summary>
        /// Replaces each "%name%" in the path with its value, ignoring case; the path is returned
        /// unchanged when no file loads.
        /// </summary>
        public string ExpandEnvironmentVariables(string path)
        {
            if (!LoadEnvVarList(_sessionId))
                return path;

            lock (_envListLock)
            {
                // Only "%name% = value" lines match; section headers and numeric folder lines fail
                // and are dropped by GetItemsWithValue.
                var regex = new Regex("(?<name>%.+%) = (?<value>.+)");
                var variables = _envList.Select(item => ParseVariable(regex, item)).GetItemsWithValue().ToArray();

                foreach (var variable in variables)
                {
                    try
                    {
                        // The name is escaped, and '$' in the value is doubled so it is inserted
                        // literally: "a$1" becomes "a$$1", which is inserted as "a$1".
                        path = Regex.Replace(path, Regex.Escape(variable.Item1), variable.Item2.Replace("$", "$$"), RegexOptions.IgnoreCase);
                    }
                    catch (Exception exc)
                    {
                        // A failed replacement skips only that variable; the others are still
                        // applied.
                        Logger.Verbose(exc, "Failed to expand environment variable for {Path}", path);
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Example: "&lt;windir&gt;\system32\config\systemprofile\AppData\x" becomes "&lt;user
        /// profile&gt;\AppData\x", with the profile taken from the session file's UserProfile
        /// entry. Other paths pass through unchanged.
        /// </summary>
        public string RedirectPathToUserProfile(string path)
        {
            var systemProfile = Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"), "system32\\config\\systemprofile\\");
            var userProfile = GetShlVar(Environment.SpecialFolder.UserProfile);

            var result = path;
            if (path.StartsWith(systemProfile, StringComparison.OrdinalIgnoreCase))
                result = Path.Combine(userProfile, path.Remove(0, systemProfile.Length));

            Logger.Verbose("RedirectPathToUserProfile {Path} -> {Result}", path, result);
            return result;
        }

        /// <summary>
        /// Only file names that parse as positive integers count, so "0.usp" or "abc.usp" are
        /// skipped; on an error the ids gathered so far are returned.
        /// </summary>
        public static List<int> GetAvailableSessionIds()
        {
            var sessionIds = new List<int>();
            if (!Directory.Exists(FullSessionDir))
                return sessionIds;

            try
            {
                foreach (var file in Directory.GetFiles(FullSessionDir, "*" + SessionFileExtension))
                {
                    if (int.TryParse(Path.GetFileNameWithoutExtension(file), out var sessionId) && sessionId > 0)
                        sessionIds.Add(sessionId);
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Failed to get all available session ids: {Message}", exc.Message);
            }

            return sessionIds;
        }

        /// <summary>
        /// Yields the "%name%" token with its percent signs, plus the value, or None when the line
        /// does not match.
        /// </summary>
        private static Maybe<(string, string)> ParseVariable(Regex regex, string item)
        {
            var match = regex.Match(item);
            if (match.Success && match.Groups["name"].Success && match.Groups["value"].Success)
                return Maybe.Some((match.Groups["name"].Value, match.Groups["value"].Value));

            return Maybe.None;
        }

        /// <summary>
        /// Falls back to the current process's environment when there is no token or building the
        /// token's environment block throws.
        /// </summary>
        private IDictionary<string, string> GetEnvironmentVariables()
        {
            try
            {
                if (_userToken != null)
                {
                    return EnvironmentBlock.CreateForUser(_userToken);
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Couldn't get environment variable from user token, using fallback");
            }

            var environmentVariable = Environment.GetEnvironmentVariables();
            return environmentVariable.Keys.Cast<string>().ToDictionary(key => key,
                key => environmentVariable[key] as string);
        }

        /// <summary>
        /// A loaded file fires the handler on a thread-pool task. A missing file starts a watcher
        /// only when a handler was supplied; without one, nothing waits.
        /// </summary>
        private void CheckSessionReady(SessionReadyHandler readyEvent)
        {
            SessionReady = readyEvent;

            if (LoadEnvVarList(_sessionId))
            {
                Logger.Verbose("Session file ready and successfully loaded");
                if (null != SessionReady)
                {
                    Task.Run(() => SessionReady(_sessionId));
                }
            }
            // Watch session ready
            else if (null != SessionReady)
            {
                Logger.Verbose("Session file not yet ready - waiting for it");
                _sessionFileWatcher = new SessionFileWatcher("*", OnSessionDirChanged);
            }
        }

        /// <summary>
        /// Keys are lowercased and entries with empty values are left out. Keys containing '%' are
        /// written with an empty value and a warning.
        /// </summary>
        private List<string> GetEnvVarsForSessionFile()
        {
            var environment = GetEnvironmentVariables();
            // The extra slot holds the "[EnvVars]" header line.
            var envVarsLst = new List<string>(environment.Count + 1) { "[EnvVars]" };

            envVarsLst.AddRange(environment.Where(v => !string.IsNullOrEmpty(v.Value)).Select(v =>
            {
                var value = v.Value;
                if (v.Key.Contains("%"))
                {
                    value = string.Empty;
                    Logger.Warning("unusable (nested) environment variable: {Variable}", v.Key);
                }
                return "%" + v.Key.ToLowerInvariant() + "% = " + value;
            }));

            return envVarsLst;
        }

        /// <summary>
        /// Builds the same path as GetUserVarsFileName but never creates the directory and does not
        /// reject negative ids.
        /// </summary>
        private static string GetSessionFileName(int sessionId)
        {
            return FullSessionDir + Path.DirectorySeparatorChar + sessionId + SessionFileExtension;
        }

        /// <summary>
        /// An empty result counts as not loaded, whether the file is missing, empty or unreadable.
        /// </summary>
        private bool LoadEnvVarList(int sessionId)
        {
            var envList = LoadEnvVarListFromFile(sessionId);
            if (!envList.Any())
            {
                return false;
            }

            _envList = envList;
            return true;
        }

        /// <summary>
        /// Never returns null: a missing directory, a missing file or a read error each yield an
        /// empty list, with a log entry.
        /// </summary>
        private List<string> LoadEnvVarListFromFile(int sessionId)
        {
            var dir = FullSessionDir;

            var envList = new List<string>();

            try
            {
                if (!Directory.Exists(dir))
                    Logger.Warning("Directory is not found {FullSessionDir}", dir);
                else
                {
                    var filename = GetSessionFileName(sessionId);
                    if (!File.Exists(filename))
                        Logger.Warning("File is not found {FileName}", filename);
                    else
                    {
                        lock (_envListLock)
                        {
                            envList = FileUtils.ReadAllLinesNoLock(filename, Encoding.UTF8).ToList();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc, "Can't load environment variables, error = {Message}", exc.Message);
            }

            return envList;
        }

        #region IDisposable
        /// <summary>
        /// Only the watcher is disposed; _userToken is left to the caller.
        /// </summary>
        public void Dispose()
        {
            _sessionFileWatcher?.Dispose();
        }
        #endregion
    }
}
