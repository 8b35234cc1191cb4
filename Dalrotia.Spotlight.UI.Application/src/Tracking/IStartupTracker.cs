/*
 * Contract for reporting one app-opened telemetry event, built from command line parameters.
 */
namespace Dalrotia.Spotlight.UI.Application.Tracking
{
    public interface IStartupTracker
    {
        void SendAppOpenEvent();
    }
}
