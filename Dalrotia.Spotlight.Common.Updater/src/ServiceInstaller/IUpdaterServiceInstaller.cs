/*
 * Installs or uninstalls the updater service, each operation returning an exit code.
 */
namespace Dalrotia.Spotlight.Common.Updater.ServiceInstaller;

public interface IUpdaterServiceInstaller
{
    ExitCode Install();
    ExitCode Uninstall();
}
