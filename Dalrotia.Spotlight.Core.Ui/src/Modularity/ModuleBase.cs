/*
 * Base for Prism modules: when a module is initialized, its ResourcesPath dictionary is merged
 * into the application's resources.
 */
namespace Dalrotia.Spotlight.Core.Ui.Modularity
{
    using System;
    using Prism.Ioc;
    using Prism.Modularity;
    using Resources;

    public abstract class ModuleBase : IModule
    {
        protected abstract Uri ResourcesPath { get; }

        public virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        /// <summary>
        /// Overrides must call this base method, or the module's resources are not registered.
        /// </summary>
        public virtual void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<IUiResourceRegistry>().Add(ResourcesPath);
        }
    }
}
