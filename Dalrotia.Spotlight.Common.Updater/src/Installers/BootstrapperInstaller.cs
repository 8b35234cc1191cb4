namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    /// <summary>
    /// The component id under which the update bridge may offer the product's setup as its
    /// bootstrapper; InstallerFactory installs it with SpotlightInstaller.
    /// </summary>
    internal static class BootstrapperInstaller
    {
        public const string ComponentId = "spotlightbootstrapper";
    }
}
