/*
 * Resolves a shortcut file's target path and arguments through the WSH shortcut COM object. If the
 * stored target is not found, it tries that path redirected to the profile of the given session's
 * user, then a second reading via ShortCut.GetShortcutTarget. A missing shortcut file or any
 * exception yields an empty string.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    public interface IShortcutHelper
    {
        /// <summary>
        /// Returns the resolved target, or empty when the shortcut file is missing or reading it
        /// fails. arguments receives the shortcut's arguments, and stays empty on those failures.
        /// </summary>
        string GetTarget(string shortcutPath, int sessionId, out string arguments);
    }

    [ExportEx(typeof(IShortcutHelper), IfAlreadyExported.AppendNotKeyed)]
    public class ShortcutHelper : IShortcutHelper
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShortcutHelper>();

        public ShortcutHelper(
            IFileSystemBackend fileSystemBackend,
            IUserModeHelperBackend userModeHelperBackend)
        {
            _fileSystemBackend = fileSystemBackend;
            _userModeHelperBackend = userModeHelperBackend;
        }

        public string GetTarget(string shortcutPath, int sessionId, out string arguments)
        {
            // Set before the try so the out parameter is assigned on every return path, including
            // the catch.
            arguments = string.Empty;

            try
            {
                if (!_fileSystemBackend.FileExists(shortcutPath))
                {
                    _logger.Warning("Shortcut does not exist: {ShortcutPath}", shortcutPath);
                    return string.Empty;
                }

                var shl = new IWshRuntimeLibrary.WshShell();
                // CreateShortcut on an existing path loads that shortcut's stored values. Nothing
                // is saved back here.
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)shl.CreateShortcut(shortcutPath);

                // Kept even when a later step returns a different target than the one these
                // arguments came from.
                arguments = shortcut.Arguments;

                _logger.Verbose("A shortcut \"{ShortcutPath}\", target \"{TargetPath}\"", shortcutPath, shortcut.TargetPath);

                // Check the "shortcutpath" is a file & if it is, does it exist.
                if (!_fileSystemBackend.FileExistsEnv(shortcut.TargetPath, false))
                {
                    _logger.Verbose("A shortcut target not found, redirected?");

                    // Assigned before the call because RedirectPathToUserProfile takes no session
                    // parameter. This changes state on the injected helper.
                    _userModeHelperBackend.SessionId = sessionId;
                    var userpath = _userModeHelperBackend.RedirectPathToUserProfile(shortcut.TargetPath);

                    if (_fileSystemBackend.FileExists(userpath))
                    {
                        _logger.Debug("B shortcut \"{ShortcutPath}\", target \"{Userpath}\"", shortcutPath, userpath);
                        return userpath;
                    }

                    // Try another method for those shortcuts which have "%ProgramFiles%" in the path instead of "C:\Program Files\" etc.
                    _logger.Debug("B shortcut not redirected, trying again");
                    // Covers shortcuts that store an environment-variable path such as
                    // "%ProgramFiles%" rather than an expanded one.
                    var hardcodedPath = ShortCut.GetShortcutTarget(shortcutPath);

                    if (_fileSystemBackend.FileExistsEnv(hardcodedPath, false))
                    {
                        _logger.Verbose("C shortcut target found: shortcut \"{ShortcutPath}\", target \"{Target}\"", shortcutPath, hardcodedPath);
                        return hardcodedPath;
                    }

                    _logger.Debug("No shortcut target for \"{ShortcutPath}\" found.", shortcutPath);

                    // Neither candidate exists, yet a path is still returned. The second reading
                    // is preferred unless it is null or empty; otherwise the raw stored target is
                    // used, so callers may receive a nonexistent path.
                    return string.IsNullOrEmpty(hardcodedPath) ? shortcut.TargetPath : hardcodedPath;
                }

                _logger.Verbose("A shortcut target found: shortcut \"{ShortcutPath}\", target \"{TargetPath}\"", shortcutPath, shortcut.TargetPath);

                // The stored target exists as is, so no redirection is attempted.
                return shortcut.TargetPath;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't get the target of the shortcut {ShortcutPath}, error = {Message}", shortcutPath, ex.Message);
                return string.Empty;
            }
        }
    }
}
