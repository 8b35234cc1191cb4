/*
 * Tracks which user session the service works for and serves per-user values (environment
 * variables, shell folders, user name, profile paths) by delegating to a UserModeHelper bound to
 * that session. Setting SessionId makes sure the session's user-vars file exists and is fresh,
 * then replaces the helper. A ManualResetEvent links the setter to the helper's readiness
 * callback: the callback blocks while a swap is in progress and raises the events only afterwards.
 * Most query methods require a session to have been set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Microsoft.Win32.SafeHandles;
using Serilog;

namespace Dalrotia.Spotlight.Backends
{
    /// <summary>
    /// Provides access to user environment.
    /// </summary>
    [ExportEx(typeof(IUserModeHelperBackend))]
    // ReSharper disable once UnusedMember.Global
    public sealed class UserModeHelperBackend : IUserModeHelperBackend, IDisposable
    {
        /// <summary>
        /// A session file written this long ago or more recently is kept rather than rewritten.
        /// </summary>
        private static readonly TimeSpan WriteSessionFileTimeout = TimeSpan.FromMinutes(5);

        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(UserModeHelperBackend));
        private readonly IImpersonate _impersonate;
        private readonly IProcessAccess _processAccess;
        private readonly IFileSystemBackend _fileSystemBackend;

        /// <summary>
        /// Starts unset, so a readiness callback waits until the first SessionId change has
        /// finished; the setter also resets it for the length of each helper swap.
        /// </summary>
        private readonly ManualResetEvent _umhReadyEvent = new ManualResetEvent(false);

        private UserModeHelper _userModeHelper;

        public UserModeHelperBackend(IImpersonate impersonate, IProcessAccess processAccess, IFileSystemBackend fileSystemBackend)
        {
            _impersonate = impersonate;
            _processAccess = processAccess;
            _fileSystemBackend = fileSystemBackend;
        }

        public void Dispose()
        {
            _umhReadyEvent?.Dispose();
            _userModeHelper?.Dispose();
        }

        public event SessionReadyHandler SessionReady;
        public event SessionChangedHandler SessionChanged;

        /// <summary>
        /// Use:
        /// - Set, _once_, at startup
        /// - Set, each time, when session changes, i.e. RDP connect / reconnect / disconnect
        /// </summary>
        private int _sessionId = -1;
        public int SessionId
        {
            get { return _sessionId; }
            // -1 only clears the id and keeps the current helper. Any other value rebuilds the
            // helper when it differs from the current id or its user-vars file is missing. Setting
            // the same id while the file is present just raises SessionReady again, without
            // SessionChanged.
            set
            {
                if (value == -1)
                {
                    Logger.Verbose("Session has been reset");
                    _sessionId = value;
                    return;
                }
                
                if (((_sessionId == value) &&
                     _fileSystemBackend.FileExists(UserModeHelper.GetUserVarsFileName(value))) == false)
                {
                    UserModeHelper previousHelper = null;
                    // Reset first, so OnSessionReadyCallback waits until both _userModeHelper and
                    // _sessionId hold the new session.
                    _umhReadyEvent.Reset();
                    try
                    {
                        WriteSessionFile(value);
                        // The previous helper is replaced here and disposed once waiters are released.
                        previousHelper = _userModeHelper;
                        _userModeHelper = new UserModeHelper(value, OnSessionReadyCallback);
                        _sessionId = value;
                    }
                    finally
                    {
                        // Set in finally, so waiting callbacks are released even when writing the
                        // file throws; the exception then leaves the setter with the old helper
                        // and id unchanged.
                        _umhReadyEvent.Set();
                    }
                    previousHelper?.Dispose();

                }
                else
                {
                    Logger.Verbose("Session {SessionId} is ready", _sessionId);
                    SessionReady?.Invoke(_sessionId);
                }
            }
        }

        /// <summary>
        /// Gets the list of sessions.
        /// </summary>
        public List<int> GetAvailableSessionIds()
        {
            return UserModeHelper.GetAvailableSessionIds();
        }

        /// <summary>
        /// Gets the value of an environment variable.
        /// </summary>
        public string GetEnvironmentVar(string variable)
        {
            CheckSessionId();
            return _userModeHelper.GetEnvironmentVar(variable);
        }

        public string GetShlVar(Environment.SpecialFolder folder)
        {
            CheckSessionId();
            return _userModeHelper.GetShlVar(folder);
        }

        public string ExpandEnvironmentVariables(string path)
        {
            CheckSessionId();
            return _userModeHelper.ExpandEnvironmentVariables(path);
        }

        public string GetUserName()
        {
            CheckSessionId();
            return _userModeHelper.GetUserName();
        }

        /// <summary>
        /// Skips CheckSessionId but still needs a helper, which exists only after a SessionId other
        /// than -1 has been set successfully.
        /// </summary>
        public string GetUserNameFromSession(int sessionId)
        {
            return _userModeHelper.GetUserNameFromSession(sessionId);
        }

        public string RedirectPathToUserProfile(string path)
        {
            CheckSessionId();
            return _userModeHelper.RedirectPathToUserProfile(path);
        }

        public int GetSessionIdByUsername(string userName)
        {
            return UserModeHelper.GetSessionIdByUsername(userName);
        }

        /// <summary>
        /// Makes sure the user-vars file for sessionId exists and is at most five minutes old,
        /// refusing ids of 0 or below with a warning. For example, a file written 3 minutes ago is
        /// kept, and one written 6 minutes ago is rewritten. The write happens in-process when this
        /// process runs in that session, otherwise under the session user's token, and if
        /// impersonation throws, through a worker started in the session.
        /// </summary>
        private void WriteSessionFile(int sessionId)
        {
            if (sessionId <= 0)
            {
                Logger.Warning(
                    "Writing UMH file for session {SessionId} is not supported",
                    sessionId);
                return;
            }

            var filePath = UserModeHelper.GetUserVarsFileName(sessionId);
            if (_fileSystemBackend.FileExists(filePath) && DateTime.UtcNow - File.GetLastWriteTimeUtc(filePath) <= WriteSessionFileTimeout)
            {
                Logger.Verbose(
                    "UMH file for session {SessionId} is already up2date",
                    sessionId);
                return;
            }

            int currentSessionId;
            using (var process = _processAccess.GetCurrentProcess())
                currentSessionId = process.SessionId;

            if (currentSessionId == sessionId)
            {
                Logger.Verbose(
                    "Writing UMH file for current process session {SessionId}",
                    sessionId);
                using (var userModeHelper = new UserModeHelper())
                    userModeHelper.WriteSessionFile();
                return;
            }

            Logger.Verbose(
                "Writing UMH file for session {SessionId}",
                sessionId);
            try
            {
                WriteSessionFileImpersonated(sessionId);
            }
            catch (Exception ex)
            {
                Logger.Warning(
                    ex,
                    "Error writing imp. UMH file in session {SessionId}, using worker fallback",
                    sessionId);
                WriteSessionFileWithWorker(sessionId);
            }
        }

        /// <summary>
        /// Hands the session user's token to a UserModeHelper for that session inside
        /// ImpersonateAsUser; exceptions propagate to WriteSessionFile, which then tries the
        /// worker.
        /// </summary>
        private void WriteSessionFileImpersonated(int sessionId)
        {
            _impersonate.ImpersonateAsUser(
                (uint) sessionId,
                (SafeAccessTokenHandle userToken) =>
                {
                    using (var userModeHelper = new UserModeHelper(sessionId, userToken))
                        userModeHelper.WriteSessionFile();
                });
            Logger.Debug(
                "Successfully wrote UMH file for session {SessionId}",
                sessionId);
        }

        /// <summary>
        /// Starts the service worker with the WriteUmh argument in the user's session and blocks
        /// until it exits; a pid of 0 or less means the start failed and nothing is waited on.
        /// </summary>
        private void WriteSessionFileWithWorker(int sessionId)
        {
            var workerPid = _impersonate.StartInSessionAsUser(
                ProductDefinitions.ServiceWorkerPath,
                "WriteUmh",
                (uint) sessionId,
                true);
            if (workerPid <= 0)
            {
                Logger.Error(
                    "Cannot write UMH file for session {SessionId}",
                    sessionId);
                return;
            }

            try
            {
                using (var worker = _processAccess.GetProcessById(workerPid))
                    worker.WaitForExit();
                Logger.Debug(
                    "Successfully wrote UMH file for session {SessionId} in worker",
                    sessionId);
            }
            catch (Exception ex)
            {
                Logger.Error(
                    ex,
                    "Error waiting for UMH file updated in session {SessionId}",
                    sessionId);
                // When waiting on the worker fails, the thread still blocks for 30 seconds before
                // returning, and the caller continues either way.
                Thread.Sleep(30000);
            }
        }

        /// <summary>
        /// Called by a UserModeHelper when its session is ready. It blocks on the ready event until
        /// any helper swap has finished, then reports the stored _sessionId rather than its
        /// argument, raising SessionReady before SessionChanged.
        /// </summary>
        private void OnSessionReadyCallback(int sessionId)
        {
            _umhReadyEvent.WaitOne();
            Logger.Verbose("Session {SessionId} is ready", _sessionId);
            SessionReady?.Invoke(_sessionId);
            SessionChanged?.Invoke(_sessionId);
        }

        /// <summary>
        /// A value of -1, meaning never set or reset, makes the per-session queries throw instead
        /// of using the helper.
        /// </summary>
        private void CheckSessionId()
        {
            if (_sessionId < 0)
                throw new Exception("User session has not been yet defined");
        }
    }
}
