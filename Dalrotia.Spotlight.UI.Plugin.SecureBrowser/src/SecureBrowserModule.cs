using Prism.Ioc;
using Prism.Modularity;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser
{
    /// <summary>
    /// Prism module of the secure browser page. Its page, install flow, service client and view
    /// carry [ExportEx] and are registered with the rest of the plug-in assembly, so the module
    /// adds nothing of its own.
    /// </summary>
    internal sealed class SecureBrowserModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
