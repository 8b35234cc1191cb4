using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    /// <summary>
    /// The service runs the installer without a user interface, with its configuration file.
    /// </summary>
    [ExportEx(typeof(IInstallerCommandLineArguments))]
    internal sealed class InstallerCommandLineArguments : IInstallerCommandLineArguments
    {
        public string For(string configPath)
        {
            return $"/silent /config=\"{configPath}\"";
        }
    }
}
