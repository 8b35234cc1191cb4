/*
 * Gives access to a user session's environment variables, shell folders and user name, with a
 * settable SessionId and events raised when a session becomes ready or changes; it also maps
 * between session ids and user names.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public interface IUserModeHelperBackend
    {
        int SessionId { get; set; }

        event SessionReadyHandler SessionReady;
        event SessionChangedHandler SessionChanged;

        List<int> GetAvailableSessionIds();

        string GetEnvironmentVar(string variable);

        string GetShlVar(Environment.SpecialFolder folder);

        string ExpandEnvironmentVariables(string path);

        string GetUserName();

        string RedirectPathToUserProfile(string path);

        int GetSessionIdByUsername(string userName);

        string GetUserNameFromSession(int sessionId);
    }
}
