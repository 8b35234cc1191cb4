/*
 * Installer for one component, exposing its tracking id and returning an exit code.
 */
namespace Dalrotia.Spotlight.Common.Updater.Installers;

public interface IComponentInstaller
{
    string TrackingComponentId { get; }
    ExitCode Execute();
}
