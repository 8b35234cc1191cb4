using System;
using System.Security.Principal;
using Dalrotia.Functional;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Acting for the logged-on user from a service: the active console session, its user, and
    /// starting programs in a user session. The Start methods give the new process id, or a value
    /// of zero or less when the start failed.
    /// </summary>
    public interface IImpersonate
    {
        bool IsSystemContext();

        Maybe<uint> GetActiveSessionId();

        Maybe<string> GetActiveUserSid();

        Maybe<WindowsIdentity> GetIdentityFromSession(uint sessionId);

        /// <summary>
        /// Waits until the session has a logged-on user; false when the timeout passed first.
        /// </summary>
        bool WaitSessionReady(uint sessionId, TimeSpan timeout);

        /// <summary>
        /// Runs the action impersonating the session's user; the action gets the user's token.
        /// </summary>
        void ImpersonateAsUser(uint sessionId, Action<SafeAccessTokenHandle> action);

        int StartInActiveSession(string fileName, string arguments, bool hideWindow = false);

        /// <summary>
        /// Starts the program as the session's user.
        /// </summary>
        int StartInSessionAsUser(string fileName, string arguments, uint sessionId, bool hideWindow);

        /// <summary>
        /// Starts the program with this process's account, shown in the given session.
        /// </summary>
        int StartInSessionAsCurrent(string fileName, string arguments, uint sessionId, bool hideWindow);

        Maybe<bool> IsUserSessionInAdministratorRole(uint sessionId);

        Maybe<(uint SessionId, bool IsAdmin)> IsActiveUserSessionInAdministratorRole();
    }
}
