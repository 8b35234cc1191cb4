/*
 * Finds and removes cookies kept as plain text files in fixed per-user folders. Initialize expands
 * the folder templates for a session. ReadCookies parses the *.txt and *.cookie files directly
 * inside each folder into FileCookieInfo records that pass the caller's filter. DeleteCookie
 * rewrites or deletes the file a record came from. A file holds entries of name, value and domain
 * lines, each closed by a line holding a single "*", and both parsing and deletion walk the lines
 * by that divider. Dispose only clears the initialized flag, so a later Initialize resolves the
 * paths again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using DryIocAttributes;
using Serilog;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieManagers
{
    /// <summary>
    /// This class cleans the IE and Edge cookies which are stored in plain text files.
    /// </summary>
    public sealed class EdgeIeFileCookieManager : ICookieManager
    {
        private readonly string[] _cookieExtensions = {"*.txt", "*.cookie"};
        /// <summary>
        /// These are templates with %localappdata% and are usable only after Initialize expands
        /// them for the session's user.
        /// </summary>
        private readonly string[] _cookiesPaths =
        {
            @"%localappdata%\Microsoft\Windows\INetCookies",
            @"%localappdata%\Microsoft\Windows\INetCookies\Low",
            @"%localappdata%\Packages\Microsoft.MicrosoftEdge_8wekyb3d8bbwe\AC\#!001\MicrosoftEdge\Cookies"
        };

        private readonly ILogger _logger = LoggerFactory.GetLogger<EdgeIeFileCookieManager>();
        private readonly IUserModeHelperBackend _userModeHelper;
        private readonly IFileSystemBackend _fileSystem;
        private string[] _resolvedCookiesPaths;
        private CancellationToken _cancellationToken;
        private bool _isInitialized;

        [ImportingConstructor]
        public EdgeIeFileCookieManager(IUserModeHelperBackend userModeHelper,
                                       IFileSystemBackend fileSystem)
        {
            _userModeHelper = userModeHelper;
            _fileSystem = fileSystem;
        }

        // internal ctor only for tests
        internal EdgeIeFileCookieManager(IUserModeHelperBackend userModeHelper,
                                         IFileSystemBackend fileSystem,
                                         string[] cookiePaths)
        {
            _userModeHelper = userModeHelper;
            _fileSystem = fileSystem;
            // The given folders replace the defaults but still go through environment expansion in
            // Initialize.
            _cookiesPaths = cookiePaths;
        }

        public Type SupportedCookieInfoType => typeof(FileCookieInfo);

        public void Initialize(int sessionId)
        {
            if (_isInitialized)
            {
                // Prevent double initialization
                return;
            }

            try
            {
                // The session id is set on the helper before expanding, so the variables resolve
                // for that session. If expansion throws, the manager stays uninitialized,
                // ReadCookies returns nothing and DeleteCookie returns false.
                _userModeHelper.SessionId = sessionId;
                _resolvedCookiesPaths = _cookiesPaths.Select(p => _userModeHelper.ExpandEnvironmentVariables(p)).ToArray();
                _isInitialized = true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Couldn't initialize EdgeIeFileCookieManager");
            }
        }

        /// <summary>
        /// The whole list is built before returning, so the filter runs for every file during this
        /// call rather than during enumeration.
        /// </summary>
        public IEnumerable<CookieInfo> ReadCookies(Func<CookieInfo, bool> filter, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                return Enumerable.Empty<CookieInfo>();
            }

            // Kept in a field because LoadAndParse checks it on each row.
            _cancellationToken = cancellationToken;

            List<CookieInfo> cookieList = new List<CookieInfo>();
            foreach (var path in _resolvedCookiesPaths)
            {
                foreach (var file in _cookieExtensions)
                {
                    // Only top-level files are searched, and subfolders of each cookie folder are
                    // not visited.
                    foreach (var fileInfo in _fileSystem.GetFiles(path, file, SearchOption.TopDirectoryOnly))
                    {
                        List<FileCookieInfo> detectedCookies = LoadAndParse(fileInfo.FullName, filter);
                        cookieList.AddRange(detectedCookies);
                    }
                }
            }

            return  cookieList;
        }

        public bool DeleteCookie(CookieInfo cookie)
        {
            if (!_isInitialized)
            {
                return false;
            }

            try
            {
                // The cast throws for any other CookieInfo type, and that exception is caught
                // below, making the call return false.
                var cookieFileInfo = (FileCookieInfo)cookie;
                var cookies = _fileSystem.ReadLines(cookieFileInfo.FileName).ToList();
                var remainingCookies = new List<string>();
                bool checkContent = true;
                bool removeContent = false;
                // Trace for lines A, vA, a.com, *, B, vB, b.com, * when deleting B: the first line
                // of each entry decides keep or drop for the whole entry. A's four lines stay and
                // B's four go, including its closing "*".
                for (int i = 0; i < cookies.Count; i++)
                {
                    // determine if this the first line containing the cookie name
                    if (checkContent)
                    {
                        // Only the name line is compared, so every entry with this name is
                        // dropped, whatever its domain.
                        removeContent = cookieFileInfo.Name == cookies[i];
                        checkContent = false;
                    }

                    if (!removeContent)
                    {
                        remainingCookies.Add(cookies[i]);
                    }

                    // Cookie entries are split by an "*"
                    if (cookies[i] != "*")
                    {
                        continue;
                    }

                    // the last "*" could also be in the end of the file; in this case do not continue
                    if (i >= cookies.Count - 3)
                    {
                        continue;
                    }

                    checkContent = true;
                }

                // When every entry was dropped, the joined text is a single newline, which counts
                // as whitespace, so the file is deleted instead of rewritten.
                var fileData = string.Join("\n", remainingCookies) + "\n";

                if (string.IsNullOrWhiteSpace(fileData))
                {
                    _fileSystem.DeleteFile(cookieFileInfo.FileName, FileOptions.ForceAttributes | FileOptions.Ignore);
                }
                else
                {
                    // The surviving lines are written back with line-feed endings in ASCII.
                    _fileSystem.WriteAllText(cookieFileInfo.FileName, fileData, Encoding.ASCII, FileOptions.ForceAttributes | FileOptions.Ignore);
                }

                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to delete cookies from file {FileName}", cookie?.FileName);
                return false;
            }
        }

        public void Dispose()
        {
            _isInitialized = false;
        }

        /// <summary>
        /// Returns the matching cookies of one file. A read or parse error is logged and returns
        /// whatever was collected before it. Cancellation returns an empty list for this file.
        /// </summary>
        private List<FileCookieInfo> LoadAndParse(string fileName, Func<CookieInfo, bool> filter)
        {
            List<FileCookieInfo> cookies = new List<FileCookieInfo>();

            try
            {
                List<string> rows = _fileSystem.ReadLines(fileName).ToList();
                bool takeCookie = true;

                // skip the last three lines which are not useful
                for (int i = 0; i < rows.Count-3; i++)
                {
                    // cancellation checking
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        _logger.Verbose("Scan is cancelled");
                        return new List<FileCookieInfo>();
                    }

                    // cookie format: 1st row cookie name, 2nd cookie value, 3rd cookie domain
                    // entries are divided by "*"
                    string item = rows[i];
                    // Only the first row of the file, or the first row after a divider, starts an
                    // entry. The entry's later rows are passed over until the next "*".
                    if (takeCookie)
                    {
                        var domain = rows[i + 2];
                        var data = rows[i + 1];
                        // Every record is tagged with the browser name "spartanedge". The file
                        // path is kept so DeleteCookie can rewrite that file.
                        var foundCookie = new FileCookieInfo("spartanedge", domain, item, data, fileName);

                        if (filter(foundCookie))
                        {
                            cookies.Add(foundCookie);
                        }

                        takeCookie = false;
                    }

                    // "*" single character is used in file as an entry divider
                    if (item == "*")
                    {
                        takeCookie = true;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to retrieve cookies from file {FileName}", fileName);
            }

            return cookies;
        }
    }
}
