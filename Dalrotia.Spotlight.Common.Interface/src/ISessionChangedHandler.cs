/*
 * Handler for Windows session changes, given the SessionChangeReason and session id, with a
 * Priority value.
 */
using System.ServiceProcess;

namespace Dalrotia.Spotlight.Common.Interface
{
    public interface ISessionChangedHandler
    {
        double Priority { get; }

        void HandleSessionChange(SessionChangeReason reason, uint sessionId);
    }
}
