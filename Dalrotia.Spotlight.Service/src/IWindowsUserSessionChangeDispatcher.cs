using System.ServiceProcess;

namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// Hands Windows session changes (logon, unlock...) to the session-changed handlers.
    /// </summary>
    public interface IWindowsUserSessionChangeDispatcher
    {
        void OnSessionChange(SessionChangeReason reason, uint sessionId);
    }
}
