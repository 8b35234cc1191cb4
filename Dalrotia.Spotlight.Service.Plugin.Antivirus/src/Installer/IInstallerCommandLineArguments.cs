/*
 * Builds the installer's command-line string for a given configuration path.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    internal interface IInstallerCommandLineArguments
    {
        string For(string configPath);
    }
}
