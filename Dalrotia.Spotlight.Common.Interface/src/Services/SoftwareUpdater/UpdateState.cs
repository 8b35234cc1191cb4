/*
 * Marks whether an update runs; NotRunning and Running alias Idle (0) and Updating (1).
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public enum UpdateState
    {
        Idle,
        NotRunning = Idle,
        Updating,
        Running = Updating
    }
}
